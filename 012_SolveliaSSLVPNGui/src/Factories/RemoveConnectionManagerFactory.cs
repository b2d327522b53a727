using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Managers;
using Solvelia.SSLVPN.Managers;

namespace Solvelia.SSLVPN.Factories;

/// <summary>
/// Creates the managers that delete several connections at once.
/// </summary>
internal static class RemoveConnectionManagerFactory
{
    public static IRemoveConnectionsManager CreateClientRemoveConnectionsManager(IServiceProvider serviceProvider)
    {
        return new ClientRemoveConnectionsManager(serviceProvider.GetRequiredService<IConnectionHandler>(),
                                                  serviceProvider.GetRequiredService<IConnectionStore>());
    }
}
