/*
 * Upgrade check states, numbered 0 (UpToDate) to 4 (Progressing).
 */
namespace Solvelia.SSLVPN.Enumerations.Update;

public enum UpgradeStatus
{
    UpToDate,
    Avaliable,
    Failed,
    Updated,
    Progressing
}
