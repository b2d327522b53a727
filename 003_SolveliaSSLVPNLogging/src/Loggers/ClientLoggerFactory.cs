using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Logging.Services;
using Solvelia.SSLVPN.Logging.Stores;

namespace Solvelia.SSLVPN.Logging.Loggers;

public sealed class ClientLoggerFactory
{
    /// <summary>
    /// Creates a new ClientLogger Instance
    /// </summary>
    /// <param name="serviceProvider">The container with all services</param>
    public static IClientLogger Create(IServiceProvider serviceProvider)
    {
        var loggerFactory = serviceProvider.GetRequiredService<ILoggerFactory>();
        // Entries are logged under the category "[Client]", as in DbDataServiceClient.
        var logger = loggerFactory.CreateLogger("[Client]");
        var dbDataService = serviceProvider.GetRequiredService<IDbDataService>();
        var logsStore = serviceProvider.GetRequiredService<ILogsStore>();
        return new ClientLogger(dbDataService, logsStore, logger);
    }
}
