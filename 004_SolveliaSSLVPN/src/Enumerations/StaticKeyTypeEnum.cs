/*
 * Static key modes fixed at 0, 1 and 2, with Off as the zero default.
 */
namespace Solvelia.SSLVPN.Enumerations;

public enum StaticKeyTypeEnum
{
    Off = 0,
    TlsAuth = 1,
    TlsCrypt = 2,
}
