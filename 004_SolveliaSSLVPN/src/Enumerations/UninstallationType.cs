/*
 * Uninstall progress states, with Completed as value 0.
 */
namespace Solvelia.SSLVPN.Enumerations;
public enum UninstallationType
{
    Completed,
    Uninstalling,
    Failed
}
