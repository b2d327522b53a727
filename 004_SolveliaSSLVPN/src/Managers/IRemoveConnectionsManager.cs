/*
 * One async operation that takes a removal-list DTO and returns the same DTO type.
 */
using Solvelia.SSLVPN.DTOs;

namespace Solvelia.SSLVPN.Managers;
public interface IRemoveConnectionsManager
{
    Task<RemoveVpnListDTO> DeleteConnections(RemoveVpnListDTO removeVpnListDTO);
}
