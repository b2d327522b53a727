using Solvelia.SSLVPN.Commands;

namespace Solvelia.SSLVPN.Models.Diagnosis;

/// <summary>
/// The diagnosis steps the client asks the service for; each value is the pipe command that asks
/// for it, so it is sent cast to <see cref="CommandTypes"/>.
/// </summary>
public enum DiagnosisCommand
{
    SetConnection = CommandTypes.CMD_DIAGNOSIS_INIT,
    GetPublicIP = CommandTypes.CMD_DIAGNOSIS_GET_PUBLICIP,
    GetServerConnectivity = CommandTypes.CMD_DIAGNOSIS_GET_SERVERCONNECTIVITY,
    GetVPNConnectivity = CommandTypes.CMD_DIAGNOSIS_GET_VPNCONNECTIVITY,
    WriteReport = CommandTypes.CMD_DIAGNOSIS_WRITEREPORT
}
