/*
 * Lists, adds, deletes and updates stored connections, creating and disposing a fresh context from
 * the factory in each method so no tracked state is shared between calls. Only the listing catches
 * errors, logging a warning and returning an empty array; the write methods let exceptions
 * propagate and report success as at least one affected row.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Core.Portable.DbContexts;
using Solvelia.SSLVPN.Core.Portable.Services;
using Solvelia.SSLVPN.DTOs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Core.Portable.Data
{
    internal class DbConnectionsService : IDbConnectionsService
    {
        private readonly IPortableDbContextFactory _dbContextFactory;
        private readonly ILogger<DbConnectionsService> _logger;
        public DbConnectionsService(IPortableDbContextFactory dbContextFactory, ILoggerFactory logger)
        {
            _dbContextFactory = dbContextFactory;
            _logger = logger.CreateLogger<DbConnectionsService>();
        }

        public async Task<IEnumerable<ConnectionDTO>> GetConnectionsAsync()
        {
            try
            {
                using IPortableDbContext context = _dbContextFactory.CreateDbContext();
                // ToListAsync materializes the rows before the context is disposed at the end of
                // the using scope.
                return await context.Connections.ToListAsync();
            }
            catch(Exception ex)
            {
                _logger.LogWarning("Empty connections, exception: '{ex}'", ex.Message);
                return Array.Empty<ConnectionDTO>();
            }
        }

        public async Task<bool> AddConnectionAsync(ConnectionDTO connectionDTO)
        {
            using IPortableDbContext context = _dbContextFactory.CreateDbContext();
            context.Connections.Add(connectionDTO);
            return await context.SaveChangesAsync() > 0;
        }

        public async Task<bool> DeleteConnectionAsync(string connectionId)
        {
            using IPortableDbContext context = _dbContextFactory.CreateDbContext();
            // FindAsync looks up by primary key; an unknown id gives null, which the next line
            // turns into an ArgumentNullException rather than a false result.
            ConnectionDTO? dto = await context.Connections.FindAsync(connectionId);
            ArgumentNullException.ThrowIfNull(dto);
            context.Connections.Remove(dto);
            return await context.SaveChangesAsync() > 0;
        }

        public async Task<bool> UpdateConnectionAsync(ConnectionDTO connectionDTO)
        {
            using IPortableDbContext context = _dbContextFactory.CreateDbContext();
            ConnectionDTO? dto = await context.Connections.FindAsync(connectionDTO.Id);
            ArgumentNullException.ThrowIfNull(dto);
            // Copies every public property of the incoming object onto the tracked entity, so the
            // change tracker sees only values that differ; if nothing differs, SaveChangesAsync
            // affects no rows and the method returns false.
            foreach (var property in typeof(ConnectionDTO).GetProperties())
            {
                var value = property.GetValue(connectionDTO);
                property.SetValue(dto, value);
            }
            return await context.SaveChangesAsync() > 0;
        }
    }
}
