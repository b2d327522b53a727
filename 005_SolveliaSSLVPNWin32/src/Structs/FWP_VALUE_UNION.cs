using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.Win32.Structs;

/// <summary>
/// The unnamed union of FWP_VALUE0 and FWP_CONDITION_VALUE0: one pointer-sized slot holding a
/// small number or a pointer (uint64 is a UINT64*, byteBlob an FWP_BYTE_BLOB*).
/// </summary>
[StructLayout(LayoutKind.Explicit)]
public struct FWP_VALUE_UNION
{
    [FieldOffset(0)]
    public byte uint8;

    [FieldOffset(0)]
    public ushort uint16;

    [FieldOffset(0)]
    public uint uint32;

    [FieldOffset(0)]
    public IntPtr uint64;

    [FieldOffset(0)]
    public IntPtr byteBlob;
}
