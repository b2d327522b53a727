using Microsoft.EntityFrameworkCore;
using Solvelia.SSLVPN.Logging.DTOs;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Logging.DbContexts;

/// <summary>
/// EF Core context for the SQLite log database, exposed through ILoggingDbContext.
/// </summary>
public class LoggingDbContext : DbContext, ILoggingDbContext
{
    public DbSet<LogDTO> Logs { get; set; }

    public LoggingDbContext(DbContextOptions options) : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<LogDTO>()
            .HasKey(l => l.Id);

        // SQLite assigns Id on insert, so new entries should leave Id at 0.
        modelBuilder.Entity<LogDTO>()
            .Property(l => l.Id)
            .HasColumnType("INTEGER")
            .ValueGeneratedOnAdd();
    }

    /// <summary>
    /// Saves all changes made in this context to the underlying database.
    /// </summary>
    /// <returns>The number of state entries written to the database.</returns>
    public async Task<int> SaveChangesAsync()
    {
        return await base.SaveChangesAsync();
    }

    /// <summary>
    /// Clears all tracked entities from the context's change tracker.
    /// </summary>
    public void ClearChangeTracker()
    {
        ChangeTracker.Clear();
    }

    /// <summary>
    /// Applies any pending migrations for the context to the database.
    /// </summary>
    public async Task MigrateAsync()
    {
        await Database.MigrateAsync();
        // Migration runs first. EnsureCreated then changes nothing in a database that already has
        // tables.
        await Database.EnsureCreatedAsync();
    }

    /// <summary>
    /// Deletes the given number of oldest log entries from the Logs table.
    /// </summary>
    /// <returns>The number of rows deleted from the Logs table.</returns>
    public async Task<int> DeleteOldest(int deleteRows)
    {
        // The oldest rows are chosen by Date, not Id, so rows that share a Date with them are
        // deleted too. The returned count can therefore exceed deleteRows. A LIMIT of 0 deletes
        // nothing. In SQLite a negative LIMIT means no limit, so every row is deleted.
        return await Database.ExecuteSqlRawAsync("DELETE FROM Logs WHERE Date IN (SELECT Date FROM Logs ORDER BY Date LIMIT {0})", deleteRows);
    }

    public async Task DeleteDatabaseAsync()
    {
        // The connection is closed first so that this context holds no open handle on the file
        // being deleted.
        await Database.CloseConnectionAsync();
        await Database.EnsureDeletedAsync();
    }

    public async Task OpenConnectionAsync()
    {
        await Database.OpenConnectionAsync();
    }

    public async Task CloseConnectionAsync()
    {
        await Database.CloseConnectionAsync();
        // Microsoft.Data.Sqlite pools connections. Clearing the pools releases the file handles
        // that closing alone leaves open.
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
    }
}
