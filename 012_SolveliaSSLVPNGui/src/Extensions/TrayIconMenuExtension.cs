using System.Windows;
using System.Windows.Media;

namespace Solvelia.SSLVPN.Gui.Extensions;

/// <summary>
/// Places the tray icon's context menu at the mouse pointer, which is on the tray icon when the
/// menu opens.
/// </summary>
public static class TrayIconMenuExtension
{
    /// <summary>
    /// The menu opens above and to the right of the pointer and is kept inside the work area.
    /// </summary>
    public static void CalculateAndSetMenuPosition(Window window)
    {
        // The pointer is in device pixels, the window in device-independent units.
        var pointer = System.Windows.Forms.Cursor.Position;
        var dpi = VisualTreeHelper.GetDpi(window);
        var x = pointer.X / dpi.DpiScaleX;
        var y = pointer.Y / dpi.DpiScaleY;
        var workArea = SystemParameters.WorkArea;

        window.Left = Math.Max(workArea.Left, Math.Min(x, workArea.Right - window.ActualWidth));
        window.Top = Math.Max(workArea.Top, Math.Min(y - window.ActualHeight, workArea.Bottom - window.ActualHeight));
    }
}
