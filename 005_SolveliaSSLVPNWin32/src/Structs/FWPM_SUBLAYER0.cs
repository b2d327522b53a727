using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.Win32.Structs;

[StructLayout(LayoutKind.Sequential)]
public struct FWPM_SUBLAYER0
{
    public Guid subLayerKey;

    public FWPM_DISPLAY_DATA0 displayData;

    public uint flags;

    /// <summary>
    /// GUID*.
    /// </summary>
    public IntPtr providerKey;

    public FWP_BYTE_BLOB providerData;

    public ushort weight;
}
