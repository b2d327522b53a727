using System.Windows;
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Inputs;

/// <summary>
/// Secret inputs (passwords, keys) take a pasted value and then empty the clipboard, so the
/// secret does not stay there for other programs.
/// </summary>
public static class ClipboardAwareness
{
    public static void AttachClipboardHandling(this Control control)
    {
        DataObject.AddPastingHandler(control, OnPasting);
    }

    public static void DetachClipboardHandling(this Control control)
    {
        DataObject.RemovePastingHandler(control, OnPasting);
    }

    /// <summary>
    /// The clipboard is cleared after the paste has been applied, not before.
    /// </summary>
    private static void OnPasting(object sender, DataObjectPastingEventArgs e)
    {
        if (sender is Control control)
        {
            control.Dispatcher.BeginInvoke(Clipboard.Clear);
        }
    }
}
