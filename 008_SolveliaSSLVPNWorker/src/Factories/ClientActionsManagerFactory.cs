using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Managers;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Factories
{
    [SupportedOSPlatform("Windows")]
    internal static class ClientActionsManagerFactory
    {
        /// <summary>
        /// Each call builds a new manager, which opens its own WTS service and client starter.
        /// </summary>
        public static ClientActionsManager Create(IServiceProvider serviceProvider)
        {
            return new ClientActionsManager(
                serviceProvider.GetRequiredService<IServiceLogger>(),
                serviceProvider.GetRequiredService<ServiceStore>(),
                serviceProvider.GetRequiredService<AsyncPipeHandler>(),
                serviceProvider.GetRequiredService<UpdateHandler>()
            );
        }
    }
}
