namespace Solvelia.SSLVPN.Win32.Structs;

/// <summary>
/// The WLAN_AVAILABLE_NETWORK_* bits of WLAN_AVAILABLE_NETWORK.dwFlags; constants, not an enum,
/// because callers add them together.
/// </summary>
public static class WLAN_AVAILABLE_NETWORK_FLAG
{
    public const uint WLAN_AVAILABLE_NETWORK_CONNECTED = 0x00000001;

    /// <summary>
    /// WLAN_AVAILABLE_NETWORK_HAS_PROFILE: a profile exists for the network, so strProfileName
    /// names it.
    /// </summary>
    public const uint WLAN_AVAILABLE_NETWORK_PROFILE_NAME_EQUAL_TO_SSID = 0x00000002;
}
