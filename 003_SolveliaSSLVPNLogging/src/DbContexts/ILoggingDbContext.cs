/*
 * Wraps the logging database as one disposable object for saving, trimming the oldest rows,
 * migrating, deleting it, handling the connection and clearing tracked entities.
 */
using Microsoft.EntityFrameworkCore;
using Solvelia.SSLVPN.Logging.DTOs;
using System;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Logging.DbContexts;

public interface ILoggingDbContext : IDisposable
{
    DbSet<LogDTO> Logs { get; set; }

    Task<int> SaveChangesAsync();
    Task<int> DeleteOldest(int deleteRows);
    Task MigrateAsync();
    Task DeleteDatabaseAsync();
    Task OpenConnectionAsync();
    Task CloseConnectionAsync();
    void ClearChangeTracker();

}
