/*
 * Opens the Windows location privacy settings page by launching its ms-settings URI through the
 * shell. Disposing the Process object afterwards releases only the handle and does not close the
 * Settings window.
 */
using System.Diagnostics;

namespace Solvelia.SSLVPN.Gui.Commands.Home;

/// <summary>
/// Command to show location dependent setting window
/// </summary>
internal class ShowLocationSettingsCommand : BaseCommand
{
    public override void Execute(object? parameter)
    {
        ProcessStartInfo psInfo = new ProcessStartInfo
        {
            FileName = "ms-settings:privacy-location",
            UseShellExecute = true
        };

        using Process p = new Process();
        p.StartInfo = psInfo;
        p.Start();
    }
}
