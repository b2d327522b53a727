using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.Win32.Structs;

[StructLayout(LayoutKind.Sequential)]
public struct FWPM_FILTER0
{
    public Guid filterKey;

    public FWPM_DISPLAY_DATA0 displayData;

    public uint flags;

    /// <summary>
    /// GUID*.
    /// </summary>
    public IntPtr providerKey;

    public FWP_BYTE_BLOB providerData;

    public Guid layerKey;

    public Guid subLayerKey;

    public FWP_VALUE0 weight;

    public uint numFilterConditions;

    /// <summary>
    /// FWPM_FILTER_CONDITION0 array of numFilterConditions entries.
    /// </summary>
    public IntPtr filterCondition;

    public FWPM_ACTION0 action;

    public FWPM_FILTER_CONTEXT_UNION context;

    /// <summary>
    /// GUID*.
    /// </summary>
    public IntPtr reserved;

    public ulong filterId;

    public FWP_VALUE0 effectiveWeight;
}

/// <summary>
/// The unnamed union of FWPM_FILTER0 (rawContext or providerContextKey).
/// </summary>
[StructLayout(LayoutKind.Explicit)]
public struct FWPM_FILTER_CONTEXT_UNION
{
    [FieldOffset(0)]
    public ulong rawContext;

    [FieldOffset(0)]
    public Guid providerContextKey;
}
