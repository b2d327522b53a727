using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.Win32.Structs;

[StructLayout(LayoutKind.Sequential)]
public struct PROCESS_INFORMATION
{
    public IntPtr hProcess;

    public IntPtr hThread;

    public int dwProcessId;

    public int dwThreadId;
}
