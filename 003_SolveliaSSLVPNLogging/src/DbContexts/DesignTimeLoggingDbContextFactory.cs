/*
 * Gives Entity Framework design tools a SQLite context on Logs.db, a relative path resolved
 * against the current working directory.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace Solvelia.SSLVPN.Logging.DbContexts;

public class DesignTimeLoggingDbContextFactory : IDesignTimeDbContextFactory<LoggingDbContext>
{
    public LoggingDbContext CreateDbContext(string[] args)
    {
        var optionsBuilder = new DbContextOptionsBuilder<LoggingDbContext>();
        optionsBuilder.UseSqlite("Data Source=Logs.db");
        return new LoggingDbContext(optionsBuilder.Options);
    }
}
