using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.Win32.Structs;

/// <summary>
/// The Unicode STARTUPINFOW; cb must hold the structure size.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct STARTUPINFO
{
    public int cb;

    public string? lpReserved;

    public string? lpDesktop;

    public string? lpTitle;

    public uint dwX;

    public uint dwY;

    public uint dwXSize;

    public uint dwYSize;

    public uint dwXCountChars;

    public uint dwYCountChars;

    public uint dwFillAttribute;

    public uint dwFlags;

    public short wShowWindow;

    public short cbReserved2;

    public IntPtr lpReserved2;

    public IntPtr hStdInput;

    public IntPtr hStdOutput;

    public IntPtr hStdError;
}
