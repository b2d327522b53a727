using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.NativeMethods;

/// <summary>
/// Holds the handles of the console log window and the WPF status window, and shows, hides and
/// places the console window.
/// </summary>
[SupportedOSPlatform("windows")]
public static class Kernel32Methods
{
    private const int SW_HIDE = 0;
    private const int SW_SHOW = 5;
    private const int SM_CXSCREEN = 0;
    private const int SM_CYSCREEN = 1;
    private const uint SWP_NOSIZE = 0x0001;
    private const uint SWP_NOZORDER = 0x0004;

    private static IntPtr _consoleHandle = IntPtr.Zero;
    private static IntPtr _wpfHandle = IntPtr.Zero;
    private static bool _silentPosition;

    [StructLayout(LayoutKind.Sequential)]
    private struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);

    [DllImport("user32.dll")]
    private static extern int GetSystemMetrics(int nIndex);

    public static void InitWpfHandle(IntPtr handle)
    {
        _wpfHandle = handle;
    }

    /// <summary>
    /// Beside a WPF status window the console is placed at its right edge and hidden until
    /// Details shows it; without one it stays visible.
    /// </summary>
    public static void InitConsoleHandle(IntPtr handle)
    {
        _consoleHandle = handle;
        if (_silentPosition)
        {
            SetSilentConsolePosition();
            return;
        }

        if (_wpfHandle != IntPtr.Zero && GetWindowRect(_wpfHandle, out var wpfRect))
        {
            SetWindowPos(_consoleHandle, IntPtr.Zero, wpfRect.Right, wpfRect.Top, 0, 0, SWP_NOSIZE | SWP_NOZORDER);
            HideConsole(true);
        }
    }

    /// <summary>
    /// True hides the console window, false shows it; nothing happens before its handle is known.
    /// </summary>
    public static void HideConsole(bool hide)
    {
        if (_consoleHandle != IntPtr.Zero)
        {
            ShowWindow(_consoleHandle, hide ? SW_HIDE : SW_SHOW);
        }
    }

    /// <summary>
    /// Centres the console on the primary screen, now or as soon as its handle is known.
    /// </summary>
    public static void SetSilentConsolePosition()
    {
        _silentPosition = true;
        if (_consoleHandle == IntPtr.Zero || !GetWindowRect(_consoleHandle, out var consoleRect))
        {
            return;
        }

        int x = (GetSystemMetrics(SM_CXSCREEN) - (consoleRect.Right - consoleRect.Left)) / 2;
        int y = (GetSystemMetrics(SM_CYSCREEN) - (consoleRect.Bottom - consoleRect.Top)) / 2;
        SetWindowPos(_consoleHandle, IntPtr.Zero, x, y, 0, 0, SWP_NOSIZE | SWP_NOZORDER);
    }
}
