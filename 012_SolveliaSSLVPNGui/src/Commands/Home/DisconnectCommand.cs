/*
 * Disconnects the connection currently selected on the home page through the connection handler.
 * It throws an ArgumentException when nothing is selected.
 */
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Commands.Home;

internal class DisconnectCommand : BaseCommandAsync
{
    private readonly SelectedConnectionVm _selectedConnectionVm;
    private readonly IConnectionHandler _connectionHandler;

    /// <summary>
    /// This is null when either the view model or its selection is null, so the check in
    /// ExecuteAsync covers both cases.
    /// </summary>
    private Connection Connection => _selectedConnectionVm?.Connection;

    public DisconnectCommand(SelectedConnectionVm selectedConnectionVm, IConnectionHandler connectionHandler, Action<Exception> exception) : base(exception)
    {
        _selectedConnectionVm = selectedConnectionVm;
        _connectionHandler = connectionHandler;
    }

    protected override async Task ExecuteAsync(object parameter)
    {
        if (Connection == null)
        {
            throw new ArgumentException(nameof(Connection.Name));
        }

        await _connectionHandler.DisconnectFromAsync(Connection);
    }
}
