/*
 * Finds the client's main window by its fixed caption and brings it to the front, showing it first
 * if it is hidden. RestoreWindowFactory returns a new RestoreWindowService on each call.
 */
using System;
using Solvelia.SSLVPN.Win32.Enums;
using Solvelia.SSLVPN.Win32.NativeMethods;

namespace Solvelia.SSLVPN.Win32.Window;

public sealed class RestoreWindowFactory
{
    public static IRestoreWindowService Create()
    {
        return new RestoreWindowService();
    }
}

internal class RestoreWindowService : IRestoreWindowService
{
    private const string GENERAL_SOLVELIA_SSL_VPN = "Solvelia VPN Client";


    public IntPtr FindWindowHandle()
    {
        return User32Methods.FindWindowByCaption(IntPtr.Zero, GENERAL_SOLVELIA_SSL_VPN);
    }

    public bool IsWindowVisible(IntPtr hWnd)
    {
        return User32Methods.IsWindowVisible(hWnd);
    }

    /// <summary>
    /// The window is shown only when it is hidden, and it is brought to the foreground in both
    /// cases.
    /// </summary>
    public void SetWindowToForeground(IntPtr hWnd)
    {
        if (!User32Methods.IsWindowVisible(hWnd))
        {
            User32Methods.ShowWindow(hWnd, (int)ShowWindow.SHOW);
        }

        User32Methods.SetForegroundWindow(hWnd);
    }
}
