/*
 * Builds an IServiceLogger from a service container, wiring in a logger whose category is
 * "[Service]" and the registered IDbDataService.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Logging.Services;

namespace Solvelia.SSLVPN.Logging.Loggers;

public sealed class ServiceLoggerFactory
{
    /// <summary>
    /// Creates a new ServiceLogger Instance
    /// </summary>
    /// <param name="serviceProvider">The container with all services</param>
    public static IServiceLogger Create(IServiceProvider serviceProvider)
    {
        var loggerFactory = serviceProvider.GetRequiredService<ILoggerFactory>();
        var logger = loggerFactory.CreateLogger("[Service]");
        // GetRequiredService throws if either service is missing, so no ServiceLogger is built
        // half-configured.
        var dbDataService = serviceProvider.GetRequiredService<IDbDataService>();
        return new ServiceLogger(dbDataService, logger);
    }
}
