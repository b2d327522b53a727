/*
 * Connection states, where 0 is Connecting and values 3–7 are failure kinds.
 */
namespace Solvelia.SSLVPN.Enumerations.Connection;

public enum ConnectionStatus
{
    Connecting,
    Connected,
    Disconnected,
    Failed,
    RestartFailed,
    AuthFailed,
    OptionsValidationFailed,
    ReadBigDataFailed
}
