using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.Win32.Structs;

[StructLayout(LayoutKind.Sequential)]
public struct DOT11_SSID
{
    public uint uSSIDLength;

    /// <summary>
    /// DOT11_SSID_MAX_LENGTH (32) bytes; only the first uSSIDLength are the SSID.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] ucSSID;
}
