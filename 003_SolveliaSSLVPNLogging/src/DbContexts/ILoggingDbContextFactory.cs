/*
 * Creates logging contexts, and each shown factory builds a new SQLite one.
 */
namespace Solvelia.SSLVPN.Logging.DbContexts;

public interface ILoggingDbContextFactory
{
    public ILoggingDbContext CreateDbContext();
}
