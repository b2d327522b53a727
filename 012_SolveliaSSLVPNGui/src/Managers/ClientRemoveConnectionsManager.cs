using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Managers;

namespace Solvelia.SSLVPN.Gui.Managers;

/// <summary>
/// Deletes the user's own connections of a list on the client side; system connections are the
/// service's to delete.
/// </summary>
internal class ClientRemoveConnectionsManager : IRemoveConnectionsManager
{
    private readonly IConnectionHandler _connectionHandler;
    private readonly IConnectionStore _connectionStore;

    public ClientRemoveConnectionsManager(IConnectionHandler connectionHandler, IConnectionStore connectionStore)
    {
        _connectionHandler = connectionHandler;
        _connectionStore = connectionStore;
    }

    /// <summary>
    /// Returns the ids that were deleted; an id that is unknown or whose deletion fails is left
    /// out.
    /// </summary>
    public async Task<RemoveVpnListDTO> DeleteConnections(RemoveVpnListDTO removeVpnListDTO)
    {
        var removed = new RemoveVpnListDTO();

        foreach (var id in removeVpnListDTO.IdsToRemove)
        {
            var connection = _connectionStore.GetConnectionObjectById(id)?.Connection;
            if (connection is null)
            {
                continue;
            }

            try
            {
                await _connectionHandler.RemoveConnectionAsync(connection);
                await _connectionStore.RemoveConnectionAsync(id);
                removed.IdsToRemove.Add(id);
            }
            catch (Exception)
            {
                // Counted as failed by the caller, which compares the lists.
            }
        }

        return removed;
    }
}
