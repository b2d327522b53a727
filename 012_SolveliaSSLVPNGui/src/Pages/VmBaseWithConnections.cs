using System.Collections.ObjectModel;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;

namespace Solvelia.SSLVPN.Gui.Pages;

/// <summary>
/// Base for view models that show the connections of the store.
/// </summary>
public class VmBaseWithConnections : VmBase
{
    private readonly IConnectionStore _connectionStore;

    public ObservableCollection<ConnectionObject> Connections => _connectionStore.Connections;

    /// <summary>
    /// The connections the cloud (ASC) controls.
    /// </summary>
    public int ASCConnectionsCount => Connections.Count(connectionObject => connectionObject.Connection?.IsCloudControlled == true);

    public VmBaseWithConnections(IConnectionStore connectionStore)
    {
        _connectionStore = connectionStore;
    }
}
