/*
 * Tray-menu command that disconnects a single connection. It runs the menu's CommandExecutedAction
 * callback and then asks the connection handler to disconnect the Connection of the
 * ConnectionObject fixed at construction.
 */
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Pages.TrayIcon;
using System;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Gui.Commands.TrayIcon;

internal class TrayIconDisconnectCommand : BaseCommandAsync
{
    private readonly IConnectionHandler _connectionHandler;
    private readonly ConnectionObject _connectionObject;
    private readonly CustomTrayIconContextMenuVm _contextMenuVm;

    public TrayIconDisconnectCommand(
        CustomTrayIconContextMenuVm contextMenuVm,
        IConnectionHandler connectionHandler,
        ConnectionObject connectionObject,
        Action<Exception> exception)
        : base(exception)
    {
        _contextMenuVm = contextMenuVm;
        _connectionHandler = connectionHandler;
        _connectionObject = connectionObject;
    }

    protected override async Task ExecuteAsync(object parameter)
    {
        // The callback runs before the null check, so it still fires when the command then throws.
        _contextMenuVm.CommandExecutedAction?.Invoke();

        // A missing ConnectionObject raises an ArgumentException whose message comes from the
        // tray-icon error code.
        if (_connectionObject == null)
            throw new ArgumentException(ErrorCode.CUMSTOM_TRAY_ICON_NO_CONNECTION.GetErrorString());

        await _connectionHandler.DisconnectFromAsync(_connectionObject.Connection);
    }
}
