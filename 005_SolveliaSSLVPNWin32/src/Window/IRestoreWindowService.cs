namespace Solvelia.SSLVPN.Win32.Window;

public interface IRestoreWindowService
{
    /// <summary>
    /// Handle of the client's main window, or zero.
    /// </summary>
    IntPtr FindWindowHandle();

    bool IsWindowVisible(IntPtr hWnd);

    /// <summary>
    /// Shows the window when hidden and brings it to the foreground.
    /// </summary>
    void SetWindowToForeground(IntPtr hWnd);
}
