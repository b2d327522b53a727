using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.Win32.Structs;

/// <summary>
/// Declared like the SDK with a one-entry array, so marshalling reads the first interface only.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct WLAN_INTERFACE_INFO_LIST
{
    public uint dwNumberOfItems;

    public uint dwIndex;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
    public WLAN_INTERFACE_INFO[] InterfaceInfo;
}
