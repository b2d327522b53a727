using System.Runtime.InteropServices;
using Solvelia.SSLVPN.Win32.Enums;

namespace Solvelia.SSLVPN.Win32.Structs;

/// <summary>
/// The Unicode WTS_SESSION_INFOW, one entry of the WTSEnumerateSessions buffer.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct WTS_SESSION_INFO
{
    public int SessionId;

    [MarshalAs(UnmanagedType.LPWStr)]
    public string? pWinStationName;

    public WTS_CONNECTSTATE_CLASS State;
}
