using System.Runtime.InteropServices;
using Solvelia.SSLVPN.Win32.Enums;

namespace Solvelia.SSLVPN.Win32.Structs;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct WLAN_AVAILABLE_NETWORK
{
    /// <summary>
    /// WLAN_MAX_NAME_LENGTH (256) characters.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string strProfileName;

    public DOT11_SSID dot11Ssid;

    public DOT11_BSS_TYPE dot11BssType;

    public uint uNumberOfBssids;

    [MarshalAs(UnmanagedType.Bool)]
    public bool bNetworkConnectable;

    public uint wlanNotConnectableReason;

    public uint uNumberOfPhyTypes;

    /// <summary>
    /// WLAN_MAX_PHY_TYPE_NUMBER (8) entries.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
    public DOT11_PHY_TYPE[] dot11PhyTypes;

    [MarshalAs(UnmanagedType.Bool)]
    public bool bMorePhyTypes;

    public uint wlanSignalQuality;

    [MarshalAs(UnmanagedType.Bool)]
    public bool bSecurityEnabled;

    public DOT11_AUTH_ALGORITHM dot11DefaultAuthAlgorithm;

    public DOT11_CIPHER_ALGORITHM dot11DefaultCipherAlgorithm;

    /// <summary>
    /// WLAN_AVAILABLE_NETWORK_FLAG bits.
    /// </summary>
    public uint dwFlags;

    public uint dwReserved;
}
