/*
 * Builds a CloudEventManager around the supplied IWsClient, taking the logger, registry provider,
 * stores, pipe handler and system information provider from the service container. Nothing is
 * cached, so each call yields a new manager.
 */
using System.Runtime.Versioning;
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Cloud.WebSockets;
using Solvelia.SSLVPN.Worker.BackgroundServices;
using Solvelia.SSLVPN.Worker.Local;
using Solvelia.SSLVPN.Worker.Managers;
using Solvelia.SSLVPN.Worker.Stores;

namespace Solvelia.SSLVPN.Worker.Factories;

[SupportedOSPlatform("windows")]
internal sealed class CloudEventManagerFactory
{
    /// <summary>
    /// Throws if any listed service is unregistered.
    /// </summary>
    public static CloudEventManager Create(IWsClient wsClient, IServiceProvider serviceProvider) => new(
        wsClient,
        serviceProvider.GetRequiredService<Solvelia.SSLVPN.Logging.Loggers.IServiceLogger>(),
        serviceProvider.GetRequiredService<RegistryProviders.IServiceRegistryProvider>(),
        serviceProvider.GetRequiredService<ServiceStore>(),
        serviceProvider.GetRequiredService<ConnectionStore>(),
        serviceProvider.GetRequiredService<Handler.AsyncPipeHandler>(),
        serviceProvider.GetRequiredService<SystemInformationProvider>());
}
