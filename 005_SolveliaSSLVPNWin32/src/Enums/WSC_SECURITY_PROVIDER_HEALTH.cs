namespace Solvelia.SSLVPN.Win32.Enums;

/// <summary>
/// WSC_SECURITY_PROVIDER_HEALTH_* without the prefix.
/// </summary>
public enum WSC_SECURITY_PROVIDER_HEALTH
{
    GOOD = 0,

    NOTMONITORED = 1,

    POOR = 2,

    SNOOZE = 3
}
