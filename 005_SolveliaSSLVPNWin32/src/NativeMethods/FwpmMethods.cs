using System.Runtime.InteropServices;
using Solvelia.SSLVPN.Win32.Structs;

#pragma warning disable SYSLIB1054

namespace Solvelia.SSLVPN.Win32.NativeMethods;

/// <summary>
/// Windows Filtering Platform management functions; each returns ERROR_SUCCESS (0) or an FWP_E_*
/// code.
/// </summary>
internal static class FwpmMethods
{
    [DllImport("fwpuclnt.dll")]
    public static extern uint FwpmEngineOpen0(
        IntPtr serverName,
        uint authnService,
        IntPtr authIdentity,
        IntPtr session,
        out IntPtr engineHandle);

    [DllImport("fwpuclnt.dll")]
    public static extern uint FwpmEngineClose0(IntPtr engineHandle);

    [DllImport("fwpuclnt.dll")]
    public static extern uint FwpmSubLayerAdd0(IntPtr engineHandle, ref FWPM_SUBLAYER0 subLayer, IntPtr sd);

    /// <summary>
    /// key points to the sublayer GUID; the returned sublayer is freed with FwpmFreeMemory0.
    /// </summary>
    [DllImport("fwpuclnt.dll")]
    public static extern uint FwpmSubLayerGetByKey0(IntPtr engineHandle, IntPtr key, out IntPtr subLayer);

    [DllImport("fwpuclnt.dll")]
    public static extern uint FwpmFilterAdd0(IntPtr engineHandle, ref FWPM_FILTER0 filter, IntPtr sd, out ulong id);

    [DllImport("fwpuclnt.dll")]
    public static extern uint FwpmFilterDeleteById0(IntPtr engineHandle, ulong id);

    /// <summary>
    /// fileName points to a Unicode path; appId receives an FWP_BYTE_BLOB* freed with
    /// FwpmFreeMemory0.
    /// </summary>
    [DllImport("fwpuclnt.dll")]
    public static extern uint FwpmGetAppIdFromFileName0(IntPtr fileName, out IntPtr appId);

    [DllImport("fwpuclnt.dll")]
    public static extern void FwpmFreeMemory0(ref IntPtr p);
}
