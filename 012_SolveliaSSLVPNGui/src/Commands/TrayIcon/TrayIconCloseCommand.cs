using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Pages.TrayIcon;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Commands.TrayIcon;

/// <summary>
/// Tray action that ends the application, unless the settings block that while a connection is
/// up.
/// </summary>
internal class TrayIconCloseCommand : BaseCommand
{
    private readonly ApplicationStore _applicationStore;
    private readonly IConnectionStore _connectionStore;
    private readonly CustomTrayIconContextMenuVm _contextMenuVm;

    public TrayIconCloseCommand(ApplicationStore applicationStore, IConnectionStore connectionStore, CustomTrayIconContextMenuVm contextMenuVm)
    {
        _applicationStore = applicationStore;
        _connectionStore = connectionStore;
        _contextMenuVm = contextMenuVm;
    }

    public override void Execute(object? parameter)
    {
        _contextMenuVm.CommandExecutedAction?.Invoke();

        _applicationStore.CloseApplication(_connectionStore.AnyConnected());
    }
}
