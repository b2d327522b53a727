using System;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.DataMigration
{
    /// <summary>
    /// Checks and migrates incoming or outgoing data over various interfaces
    /// </summary>
    public interface IMigrator<T> where T : class
    {
        /// <summary>
        /// Checks if data has to be migrated
        /// </summary>
        /// <returns>true/false</returns>
        bool IsMigrationNeeded(T obj);

        /// <summary>
        /// Executes the migration
        /// </summary>
        Task<T> TryMigrateAsync(T connectionSafeDTO, Func<T, Task> migrationFunc);
    }
}
