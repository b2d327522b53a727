/*
 * Builds the service's SQLite logging context, with its file in a Logs folder one level above the
 * application's base directory.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.IO;

namespace Solvelia.SSLVPN.Logging.DbContexts
{
    public class ServiceDbContextFactory : ILoggingDbContextFactory
    {
        public ILoggingDbContext CreateDbContext()
        {
            string logDbPath = string.Empty;
            var logFilename = "SpVpnServiceLogs.db";
            var targetDirectory = "Logs";

            // GetFullPath collapses the "..". For example, a base directory of C:\App\bin\ gives
            // the folder C:\App\Logs.
            var logDirectoryPath = Path.GetFullPath(Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory,
                "..",
                targetDirectory));

            logDbPath = Path.GetFullPath(Path.Combine(
                                                AppDomain.CurrentDomain.BaseDirectory,
                                                "..", targetDirectory, logFilename));

            // Any error while creating the folder is ignored, and the context is returned anyway.
            try
            {
                if (!Directory.Exists(logDirectoryPath))
                {
                    Directory.CreateDirectory(logDirectoryPath);
                }

            }
            catch (Exception)
            {
            }

            return new LoggingDbContext(new DbContextOptionsBuilder()
                                 .UseSqlite($"Data Source={logDbPath}")
                                 .Options);
        }
    }
}
