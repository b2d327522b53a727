/*
 * Converts a local connection information DTO into the shape reported to the cloud, turning the
 * connection status enum into a text state and copying the name, flags, timestamps and last error.
 */
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.Connections;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Enumerations.Connection;

namespace Solvelia.SSLVPN.Worker.Mappers;

internal static class ConnectionsMapper
{
    private static string GetCloudConnectionStatus(this ConnectionStatus connectionStatusEnum)
    {
        // Any status other than Connected, Disconnected or Connecting, such as a future enum
        // member, is reported as "Error".
        return connectionStatusEnum switch
        {
            ConnectionStatus.Connected => "Connected",
            ConnectionStatus.Disconnected => "Disconnected",
            ConnectionStatus.Connecting => "Connecting",
            _ => "Error",
        };
    }
    public static ConnectionGetDTO Map(ConnectionInformationDTO connectionInformationDTO)
    {
        return new ConnectionGetDTO
        {
            Id = connectionInformationDTO!.Id,
            Name = connectionInformationDTO.Name,
            CurrentState = connectionInformationDTO.Status.GetCloudConnectionStatus(),
            Flags = connectionInformationDTO.GetFlags(),
            LastConnect = connectionInformationDTO.LastConnect,
            LastStateChange = connectionInformationDTO.LastStatusChange,
            LastErrorText = connectionInformationDTO.LastErrorText
        };
    }
}
