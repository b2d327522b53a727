using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommandContextWrappers;
using Solvelia.SSLVPN.Gui.Pages;

namespace Solvelia.SSLVPN.Gui.Commands.ContextMenu;

/// <summary>
/// Command to disconnect a <see cref="Core.OpenVPN.Connection"/> or <see cref="Core.Wireguard.WireGuardConnection"/>.
/// </summary>
internal class ContextDisconnectCommand : BaseCommandAsync
{
    private readonly IConnectionHandler _connectionHandler;
    private readonly ConnectionObject? _connectionObject;
    private readonly VmBase _vmbase;

    /// <summary>
    /// Command to disconnect a <see cref="Core.OpenVPN.Connection"/> or <see cref="Core.Wireguard.WireGuardConnection"/>.
    /// </summary>
    /// <param name="connectionHandler">A convienent <see cref="IConnectionHandler"/> to operate on.</param>
    /// <param name="homePageCommandContexMenuContextWrapper">A context wrapper for context menu data.</param>
    /// <param name="exception">An <see cref="Action{T}"/> delegate that is called, when an exception is thrown.</param>
    public ContextDisconnectCommand(IConnectionHandler connectionHandler, HomePageCommandContexMenuContextWrapper homePageCommandContexMenuContextWrapper, Action<Exception> exception)
        : base(exception)
    {
        _connectionHandler = connectionHandler;
        _connectionObject = homePageCommandContexMenuContextWrapper.ConnectionObject;
        _vmbase = homePageCommandContexMenuContextWrapper.VmBase;
    }

    /// <inheritdoc/>
    protected override async Task ExecuteAsync(object? parameter)
    {
        // The menu closes before the null check, so a failed disconnect still leaves it closed.
        _vmbase.ContextMenuIsOpen = false;

        if (_connectionObject == null)
        {
            throw new ArgumentException("Name");
        }

        // The handler disconnects the wrapped connection directly; the store is not updated here.
        await _connectionHandler.DisconnectFromAsync(_connectionObject.Connection);
    }
}
