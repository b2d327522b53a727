using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.Win32.Structs;

/// <summary>
/// Passed to GlobalMemoryStatusEx, which requires dwLength set to the structure size before the
/// call.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
public record MEMORY_STATUS
{
    public MEMORY_STATUS()
    {
        // Sets the size field the API checks before filling the rest.
        dwLength = (uint) Marshal.SizeOf(typeof(MEMORY_STATUS));
    }

    public uint dwLength;

    public uint dwMemoryLoad;

    public ulong ullTotalPhys;

    public ulong ullAvailPhys;

    public ulong ullTotalPageFile;

    public ulong ullAvailPageFile;

    public ulong ullTotalVirtual;

    public ulong ullAvailVirtual;

    public ulong ullAvailExtendedVirtual;
}
