/*
 * Tray-menu command that runs the menu's CommandExecutedAction callback when one is set, and then
 * asks the application store to show the main window. It works synchronously.
 */
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Gui.Pages.TrayIcon;

namespace Solvelia.SSLVPN.Gui.Commands.TrayIcon;

internal class TrayIconShowCommand : BaseCommand
{
    private readonly ApplicationStore _applicationStore;
    private readonly CustomTrayIconContextMenuVm _contextMenuVm;

    public TrayIconShowCommand(CustomTrayIconContextMenuVm contextMenuVm, ApplicationStore applicationStore)
    {
        _applicationStore = applicationStore;
        _contextMenuVm = contextMenuVm;
    }

    public override void Execute(object parameter)
    {
        _contextMenuVm.CommandExecutedAction?.Invoke();

        _applicationStore.ShowMainWindow();
    }
}
