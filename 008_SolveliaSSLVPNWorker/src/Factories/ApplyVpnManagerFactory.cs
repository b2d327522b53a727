using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Managers;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Factories
{
    [SupportedOSPlatform("Windows")]
    internal static class ApplyVpnManagerFactory
    {
        /// <summary>
        /// Each call builds a new manager over the shared stores and connection handler.
        /// </summary>
        public static ApplyVpnManager Create(IServiceProvider serviceProvider)
        {
            return new ApplyVpnManager(
                serviceProvider.GetRequiredService<IServiceRegistryProvider>(),
                serviceProvider.GetRequiredService<ServiceStore>(),
                serviceProvider.GetRequiredService<ConnectionHandler>(),
                serviceProvider.GetRequiredService<ConnectionStore>()
            );
        }
    }
}
