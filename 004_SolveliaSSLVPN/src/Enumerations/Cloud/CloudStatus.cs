/*
 * Lists the cloud link states, numbered 0 (CONNECTED) through 4 (EXCEPTION).
 */
namespace Solvelia.SSLVPN.Enumerations.Cloud;

public enum CloudStatus
{
    CONNECTED,
    DISCONNECTED,
    RECONNECTING,
    DATA_RECEIVED,
    EXCEPTION
}
