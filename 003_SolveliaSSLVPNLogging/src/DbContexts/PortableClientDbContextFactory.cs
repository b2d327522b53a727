/*
 * Builds a client logging context whose SQLite file lies in the current working directory.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.IO;

namespace Solvelia.SSLVPN.Logging.DbContexts
{
    public class PortableClientDbContextFactory : ILoggingDbContextFactory
    {
        private const string DBNAME_CLIENT = "SpVpnClientLogs.db";
        public ILoggingDbContext CreateDbContext()
        {

            // Environment.CurrentDirectory is read on every call, so changing the working
            // directory moves the database.
            var logDbPath = Path.Combine(Environment.CurrentDirectory, DBNAME_CLIENT);

            return new LoggingDbContext(new DbContextOptionsBuilder()
                                 .UseSqlite($"Data Source={logDbPath}")
                                 .Options);
        }
    }
}
