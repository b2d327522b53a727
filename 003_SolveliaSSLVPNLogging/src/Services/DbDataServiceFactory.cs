/*
 * Builds either a DbDataService or a DbDataServiceClient from a service provider, resolving the
 * same three dependencies for each: the write queue, the logging context factory and the logger
 * factory.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Solvelia.SSLVPN.Logging.Services;

public static class DbDataServiceFactory
{
    public static IDbDataService Create(IServiceProvider serviceProvider)
    {
        return new DbDataService(
            serviceProvider.GetRequiredService<IWriteQueueService>(),
            serviceProvider.GetRequiredService<DbContexts.ILoggingDbContextFactory>(),
            serviceProvider.GetRequiredService<ILoggerFactory>()
        );
    }
    
    /// <summary>
    /// GetRequiredService throws if any of the three services is not registered, so a misconfigured
    /// container fails here rather than later.
    /// </summary>
    public static IDbDataService CreateClient(IServiceProvider serviceProvider)
    {
        return new DbDataServiceClient(
            serviceProvider.GetRequiredService<IWriteQueueService>(),
            serviceProvider.GetRequiredService<DbContexts.ILoggingDbContextFactory>(),
            serviceProvider.GetRequiredService<ILoggerFactory>()
        );
    }  
}
