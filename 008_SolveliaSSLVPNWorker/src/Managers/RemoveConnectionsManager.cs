using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Managers;
using Solvelia.SSLVPN.RegistryProviders;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Managers;

/// <summary>
/// Deletes several system connections from the service registry; the result lists the ids that
/// were deleted, so the caller can tell how many were not.
/// </summary>
[SupportedOSPlatform("Windows")]
internal class RemoveConnectionsManager : IRemoveConnectionsManager
{
    private readonly IServiceLogger _logger;
    private readonly IServiceRegistryProvider _serviceRegistryProvider;

    public RemoveConnectionsManager(IServiceLogger logger, IServiceRegistryProvider serviceRegistryProvider)
    {
        _logger = logger;
        _serviceRegistryProvider = serviceRegistryProvider;
    }

    public async Task<RemoveVpnListDTO> DeleteConnections(RemoveVpnListDTO removeVpnListDTO)
    {
        var removed = new RemoveVpnListDTO();
        foreach (var connectionId in removeVpnListDTO.IdsToRemove)
        {
            try
            {
                await _serviceRegistryProvider.DeleteConnection(connectionId);
                removed.IdsToRemove.Add(connectionId);
            }
            catch (Exception ex)
            {
                await _logger.LogError($"Failed deleting connection, exception: '{ex.Message}'", connectionId);
            }
        }
        return removed;
    }
}
