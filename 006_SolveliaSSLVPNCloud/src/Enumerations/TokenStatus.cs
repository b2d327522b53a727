/*
 * States a token can be in. Exists has the value zero, so it is the default state.
 */
namespace Solvelia.SSLVPN.Cloud.Enumerations;

public enum TokenStatus
{
    Exists,
    Expired,
    RenewRequired,
    Missing,
    Invalid
}
