using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.Win32.Structs;

/// <summary>
/// name and description point to Unicode strings.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct FWPM_DISPLAY_DATA0
{
    public IntPtr name;

    public IntPtr description;
}
