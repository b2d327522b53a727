using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.Win32.Structs;

[StructLayout(LayoutKind.Sequential)]
public struct FWP_BYTE_BLOB
{
    public uint size;

    public IntPtr data;
}
