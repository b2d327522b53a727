/*
 * Provides shared database lifecycle operations: migrating the database, opening and closing the
 * connection, counting rows and deleting the oldest ones, each through a context from the factory.
 * Most of these methods swallow exceptions silently, while CreateDatabaseAsync recovers from a
 * failed migration by deleting the database and migrating again.
 */
using Microsoft.EntityFrameworkCore;
using Solvelia.SSLVPN.Logging.DbContexts;

namespace Solvelia.SSLVPN.Logging.Services;

public class DbDataServiceBase(ILoggingDbContextFactory dbContextFactory)
{
    private readonly ILoggingDbContextFactory _dbContextFactory = dbContextFactory;

    public async Task<int> CountAsync()
    {
        return await _dbContextFactory.CreateDbContext().Logs.CountAsync();
    }

    public async Task CreateDatabaseAsync()
    {
        try
        {
            using var context = _dbContextFactory.CreateDbContext();
            await context.MigrateAsync();
        }
        catch (Exception)
        {
            // If migration throws, the database is deleted and migrated again from scratch, which
            // drops any stored logs. A failure in this second attempt is not caught.
            using var context = _dbContextFactory.CreateDbContext();
            await context.DeleteDatabaseAsync();
            await context.MigrateAsync();
        }
    }

    public async Task OpenConnectionAsync()
    {
        try
        {
            using var context = _dbContextFactory.CreateDbContext();

            // Exceptions are ignored, so the caller cannot tell whether the connection was opened.
            await context.OpenConnectionAsync();
        }
        catch (Exception)
        { }
    }

    public async Task CloseConnectionAsync()
    {
        try
        {
            using var context = _dbContextFactory.CreateDbContext();

            await context.CloseConnectionAsync();
        }
        catch (Exception)
        { }
    }

    public async Task DeleteOldestAsync(int rows)
    {
        try
        {
            using var context = _dbContextFactory.CreateDbContext();

            // The context's DeleteOldest receives the row count, and any error it throws is
            // swallowed.
            await context.DeleteOldest(rows);
        }
        catch (Exception)
        { }
    }
}
