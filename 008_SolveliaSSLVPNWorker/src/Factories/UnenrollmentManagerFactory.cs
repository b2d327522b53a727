/*
 * Builds an UnenrollmentManager from eight services resolved out of the container, among them the
 * logger, registry provider, stores, pipe handler, connector service and connection handler. Any
 * missing registration makes GetRequiredService throw.
 */
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Worker.BackgroundServices;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Managers;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Factories
{
    internal static class UnenrollmentManagerFactory
    {
        [SupportedOSPlatform("Windows")]
        public static UnenrollmentManager Create(IServiceProvider serviceProvider)
        {
            // The arguments are positional, so their order must follow the UnenrollmentManager
            // constructor; WorkerFactory registers this method as a transient factory, so each
            // resolution builds a new manager.
            return new(
                serviceProvider.GetRequiredService<IServiceLogger>(),
                serviceProvider.GetRequiredService<IServiceRegistryProvider>(),
                serviceProvider.GetRequiredService<ServiceStore>(),
                serviceProvider.GetRequiredService<CloudStore>(),
                serviceProvider.GetRequiredService<ConnectionStore>(),
                serviceProvider.GetRequiredService<AsyncPipeHandler>(),
                serviceProvider.GetRequiredService<ConnectorService>(),
                serviceProvider.GetRequiredService<ConnectionHandler>()
            );
        }
    }
}
