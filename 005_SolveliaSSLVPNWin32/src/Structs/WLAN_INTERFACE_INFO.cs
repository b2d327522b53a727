using System.Runtime.InteropServices;
using Solvelia.SSLVPN.Win32.Enums;

namespace Solvelia.SSLVPN.Win32.Structs;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct WLAN_INTERFACE_INFO
{
    public Guid InterfaceGuid;

    /// <summary>
    /// WLAN_MAX_NAME_LENGTH (256) characters.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string strInterfaceDescription;

    public WLAN_INTERFACE_STATE isState;
}
