using System.Runtime.InteropServices;
using Solvelia.SSLVPN.Win32.Enums;

namespace Solvelia.SSLVPN.Win32.Structs;

[StructLayout(LayoutKind.Explicit)]
public struct FWPM_ACTION0
{
    [FieldOffset(0)]
    public FWP_ACTION_TYPE type;

    [FieldOffset(4)]
    public Guid filterType;

    [FieldOffset(4)]
    public Guid calloutKey;
}
