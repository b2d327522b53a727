/*
 * VPN error kinds, where NoError is 0 and so is the default.
 */
namespace Solvelia.SSLVPN.Enumerations;

public enum VpnErrorMessageEnum
{
    NoError,
    Unknown,
    AlreadyInUse,
    AdapterInUse,
    AuthFailure,
    HostResolve,
    ConnectionsExhausted,
    CouldNotEstablishConnection
}
