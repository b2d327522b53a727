using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.Win32.Structs;

[StructLayout(LayoutKind.Sequential)]
public struct FWPM_SESSION0
{
    public Guid sessionKey;

    public FWPM_DISPLAY_DATA0 displayData;

    public uint flags;

    public uint txnWaitTimeoutInMSec;

    public uint processId;

    /// <summary>
    /// SID*.
    /// </summary>
    public IntPtr sid;

    /// <summary>
    /// wchar_t*.
    /// </summary>
    public IntPtr username;

    [MarshalAs(UnmanagedType.Bool)]
    public bool kernelMode;
}
