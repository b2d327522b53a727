using Microsoft.EntityFrameworkCore;
using Solvelia.SSLVPN.DTOs;
using System;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Core.Portable.DTOs;
using Microsoft.Data.Sqlite;

namespace Solvelia.SSLVPN.Core.Portable.DbContexts
{
    /// <summary>
    /// Represents the database context for the Portable Client.
    /// </summary>
    internal class PortableDbContext : DbContext, IPortableDbContext
    {
        /// <summary>
        /// Database Context
        /// </summary>
        /// <param name="options"></param>
        public PortableDbContext(DbContextOptions options)
            : base(options)
        { }

        /// <summary>
        /// Represents a database table for storing application settings.
        /// </summary>
        public DbSet<PortableSettingsDTO> AppSettings { get; set; }

        /// <summary>
        /// Represents a database table for storing connections.
        /// </summary>
        public DbSet<ConnectionDTO> Connections { get; set; }

        /// <summary>
        /// Represents a database table for storing system settings.
        /// </summary>
        public DbSet<PortableSystemSettingsDTO> SystemSettings { get; set; }

        /// <summary>
        /// Asynchronously saves the changes made in the context to the database.
        /// </summary>
        /// <returns>The number of entities saved to the database in a task.</returns>
        public async Task<int> SaveChangesAsync()
        {
            return await base.SaveChangesAsync();
        }

        /// <summary>
        /// Detaches every tracked entity, so the next query reloads rows from the database instead
        /// of returning cached instances.
        /// </summary>
        public void ClearChangeTracker()
        {
            ChangeTracker.Clear();
        }

        /// <summary>
        /// Asynchronously ensures that the DB context is migrated.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        public async Task MigrateAsync()
        {
            await Database.MigrateAsync();
            // Runs after MigrateAsync. Once the migrated database already has tables,
            // EnsureCreatedAsync leaves it unchanged.
            await Database.EnsureCreatedAsync();
        }

        /// <summary>
        /// Asynchronously deletes the database.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        public async Task DeleteDatabaseAsync()
        {
            // The connection is closed first so this context does not keep the file open while it
            // is deleted.
            await Database.CloseConnectionAsync();
            await Database.EnsureDeletedAsync();
        }

        /// <summary>
        /// Asynchronously opens a connection to the database.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        public async Task OpenConnectionAsync()
        {
            await Database.OpenConnectionAsync();
        }

        /// <summary>
        /// Asynchronously closes the connection to the database.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        public async Task CloseConnectionAsync()
        {
            await Database.CloseConnectionAsync();
            // Microsoft.Data.Sqlite keeps pooled connections open after close. Clearing all pools
            // releases their file handles so the database file can be deleted or replaced.
            SqliteConnection.ClearAllPools();
        }
    }
}
