/*
 * Reads and stores the application and system settings records, each as the first row of its own
 * table, opening a new context from the factory for every operation and disposing it on return.
 * Reads log the exception message and yield null on any failure, so callers cannot tell an error
 * from an empty table. Saving first asks a separate context whether a row exists, then in a second
 * context either marks the given object as updated or adds it as new; save errors are not caught
 * and reach the caller.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Solvelia.SSLVPN.Core.Portable.DbContexts;
using Solvelia.SSLVPN.Core.Portable.DTOs;
using Solvelia.SSLVPN.DTOs;
using System;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using static System.Environment;

namespace Solvelia.SSLVPN.Core.Portable.Data
{
    internal class DbAppSettingsService : IDbAppSettingsService
    {
        private readonly IPortableDbContextFactory _dbContextFactory;
        private readonly ILogger<DbAppSettingsService> _logger;
        public DbAppSettingsService(IPortableDbContextFactory dbContextFactory, ILoggerFactory logger)
        {
            _dbContextFactory = dbContextFactory;
            _logger = logger.CreateLogger<DbAppSettingsService>();
        }

        /// <summary>
        /// Returns the first settings row or null and is used only as an existence test before
        /// saving; any exception is logged and turned into null, which makes the save path insert
        /// rather than update.
        /// </summary>
        private async Task<PortableSettingsDTO?> CheckForExistingAppSettingsAsync()
        {
            try
            {
                using IPortableDbContext context = _dbContextFactory.CreateDbContext();
                return await context.AppSettings.FirstOrDefaultAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError("Something went wrong checking existing settings, exception: '{ex}'", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Same existence test for the system settings table, with the same null-on-error
        /// behaviour.
        /// </summary>
        private async Task<PortableSystemSettingsDTO?> CheckForExistingSystemSettingsAsync()
        {
            try
            {
                using IPortableDbContext context = _dbContextFactory.CreateDbContext();
                return await context.SystemSettings.FirstOrDefaultAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError("Something went wrong checking existing system settings, exception: '{ex}'", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Synchronous read of the first settings row; null means either no row or a logged
        /// failure.
        /// </summary>
        public PortableSettingsDTO? GetSettings()
        {
            try
            {
                using IPortableDbContext context = _dbContextFactory.CreateDbContext();
                return context.AppSettings.FirstOrDefault();
            }
            catch (Exception ex)
            {
                _logger.LogError("Something went wrong while reading settings, exception: '{ex}'", ex.Message);
                return null;
            }
        }

        public PortableSystemSettingsDTO? GetSysSettings()
        {
            try
            {
                using IPortableDbContext context = _dbContextFactory.CreateDbContext();
                return context.SystemSettings.FirstOrDefault();
            }
            catch (Exception ex)
            {
                _logger.LogError("Something went wrong while reading system settings, exception: '{ex}'", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The existing row is only checked for null and belongs to a context already disposed, so
        /// Update attaches the caller's object itself and marks all its properties modified.
        /// Returns true when SaveChangesAsync reports at least one affected row, e.g. 1 after
        /// inserting into an empty table.
        /// </summary>
        public async Task<bool> AddSettingsAsync(PortableSettingsDTO settingsDTO)
        {
            PortableSettingsDTO? existing = await CheckForExistingAppSettingsAsync();
            using IPortableDbContext context = _dbContextFactory.CreateDbContext();
            if (existing != null)
            {
                context.AppSettings.Update(settingsDTO);
                return await context.SaveChangesAsync() > 0;
            }
            else
            {
                context.AppSettings.Add(settingsDTO);
                return await context.SaveChangesAsync() > 0;
            }
        }

        /// <summary>
        /// Follows the same check-then-update-or-add steps as AddSettingsAsync, for the system
        /// settings table.
        /// </summary>
        public async Task<bool> AddSystemSettingsAsync(PortableSystemSettingsDTO settingsDTO)
        {
            PortableSystemSettingsDTO? existing = await CheckForExistingSystemSettingsAsync();
            using IPortableDbContext context = _dbContextFactory.CreateDbContext();
            if (existing != null)
            {
                context.SystemSettings.Update(settingsDTO);
                return await context.SaveChangesAsync() > 0;
            }
            else
            {
                context.SystemSettings.Add(settingsDTO);
                return await context.SaveChangesAsync() > 0;
            }
        }
    }
}
