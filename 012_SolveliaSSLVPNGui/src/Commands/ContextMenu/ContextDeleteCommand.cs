using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations.Connection;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommanContextWrappers;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommandContextWrappers;

namespace Solvelia.SSLVPN.Gui.Commands.ContextMenu;

/// <summary>
/// Deletes the connection the context menu was opened on; a connected or connecting one is
/// disconnected first.
/// </summary>
internal class ContextDeleteCommand : BaseCommandAsync
{
    private readonly IConnectionStore _connectionStore;
    private readonly IConnectionHandler _connectionHandler;
    private readonly Core.Aggregates.ConnectionObject _connectionObject;
    private readonly Pages.VmBase _vmbase;

    public ContextDeleteCommand(HomePageCommandConnetionContextWrapper homePageConnetionContextWrapper, HomePageCommandContexMenuContextWrapper homePageCommandContexMenuContextWrapper, Action<Exception> exception)
        : base(exception)
    {
        _connectionStore = homePageConnetionContextWrapper.ConnectionStore;
        _connectionHandler = homePageConnetionContextWrapper.ConnectionHandler;
        _connectionObject = homePageCommandContexMenuContextWrapper.ConnectionObject;
        _vmbase = homePageCommandContexMenuContextWrapper.VmBase;
    }

    protected override async Task ExecuteAsync(object? parameter)
    {
        _vmbase.ContextMenuIsOpen = false;

        if (_connectionObject?.Connection == null)
        {
            throw new ArgumentException("Failed delete, connection was (null)");
        }

        var connection = _connectionObject.Connection;
        if (connection.Status is ConnectionStatus.Connected or ConnectionStatus.Connecting)
        {
            await _connectionHandler.DisconnectFromAsync(connection);
        }

        await _connectionHandler.RemoveConnectionAsync(connection);
        await _connectionStore.RemoveConnectionAsync(connection.Id);
    }
}
