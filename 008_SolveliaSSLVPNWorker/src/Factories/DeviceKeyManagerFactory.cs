/*
 * Builds a DeviceKeyManager from the container using the service registry provider and the service
 * store; GetRequiredService throws if either is not registered.
 */
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Worker.Managers;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Factories
{
    [SupportedOSPlatform("Windows")]
    internal static class DeviceKeyManagerFactory
    {
        public static DeviceKeyManager Create(IServiceProvider serviceProvider)
        {
            return new DeviceKeyManager(
                serviceProvider.GetRequiredService<IServiceRegistryProvider>(),
                serviceProvider.GetRequiredService<ServiceStore>()
            );
        }
    }
}
