/*
 * Advice values paired with VPN errors, where None is 0.
 */
namespace Solvelia.SSLVPN.Enumerations;

public enum VpnErrorAdviseEnum
{
    None,
    ConnectFirst,
    CheckLog,
    CheckCredentials,
    CheckInternet,
    CheckConfig,
    DisconnectFromOtherSources,
    TryAgain
}
