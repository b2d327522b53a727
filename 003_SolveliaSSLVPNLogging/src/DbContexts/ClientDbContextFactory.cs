/*
 * Builds the client's SQLite logging context, with its file in a fixed folder under the user's
 * local application data.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.IO;

namespace Solvelia.SSLVPN.Logging.DbContexts
{
    public class ClientDbContextFactory : ILoggingDbContextFactory
    {
        public ILoggingDbContext CreateDbContext()
        {

            string logDbPath = string.Empty;
            var logTargetDirectory = "Solvelia VPN Client";
            var logFilename = "SpVpnClientLogs.db";

            var logDirectoryPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                logTargetDirectory);
            // Uses the same base and folder as logDirectoryPath plus the file name, so the two
            // paths must stay in step.
            logDbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), logTargetDirectory, logFilename);


            // Any error while creating the folder is swallowed, and the context is still returned.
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
