/*
 * Network states backed by long, with Connected 0 as the default.
 */
namespace Solvelia.SSLVPN.Enumerations;

public enum NetworkConnectivity : long
{
    Connected,
    Disconnected,
    Unknown
}
