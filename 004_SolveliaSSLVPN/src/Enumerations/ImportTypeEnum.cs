/*
 * Fixes import kinds to Ovpn 0 and Wireguard 1, so cast or stored values stay stable.
 */
namespace Solvelia.SSLVPN.Enumerations;

public enum ImportTypeEnum
{
    Ovpn = 0,
    Wireguard = 1,
}
