using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommanContextWrappers;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommandContextWrappers;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Commands.ContextMenu;

/// <summary>
/// Command to delete credentials from a <see cref="Connection"/>.
/// </summary>
internal class ContextDeleteCredentialsCommand : BaseCommandAsync
{
    private readonly IConnectionStore _connectionStore;
    private readonly IConnectionHandler _connectionHandler;
    private readonly Core.Aggregates.ConnectionObject _connectionObject;
    private readonly Pages.VmBase _vmbase;

    /// <summary>
    /// Command to delete credentials from a <see cref="Connection"/>.
    /// </summary>
    /// <param name="homePageConnetionContextWrapper">The context wrapper for a home connection.</param>
    /// <param name="homePageCommandContexMenuContextWrapper">The context wrapper for a context menu.</param>
    /// <param name="exception">A <see cref="Action{T}"/> delegate to execute if a Exception is thrown.</param>
    public ContextDeleteCredentialsCommand(HomePageCommandConnetionContextWrapper homePageConnetionContextWrapper, HomePageCommandContexMenuContextWrapper homePageCommandContexMenuContextWrapper, Action<Exception> exception)
        : base(exception)
    {
        _connectionStore = homePageConnetionContextWrapper.ConnectionStore;
        _connectionHandler = homePageConnetionContextWrapper.ConnectionHandler;
        _connectionObject = homePageCommandContexMenuContextWrapper.ConnectionObject;
        _vmbase = homePageCommandContexMenuContextWrapper.VmBase;
    }

    /// <inheritdoc/>
    protected override async Task ExecuteAsync(object? parameter)
    {
        // The menu is closed before the null check, so it closes even when the command throws.
        _vmbase.ContextMenuIsOpen = false;

        if (_connectionObject == null)
        {
            throw new ArgumentException("Failed delte, connections was (null)");
        }

        // A copy of the stored connection with its user name, password and pre-logon cleared; the
        // store's own object is never changed here.
        Connection connection = new Connection(_connectionObject.Connection)
        {
            UserName = new System.Security.SecureString(),
            UserPass = new System.Security.SecureString(),
            HasUserName = false,
            HasUserPass = false,
            PreLogon = false
        };

        // The handler deletes the saved credentials first, then the store gets the cleared copy,
        // so the list shows no credentials only after the delete has succeeded.
        await _connectionHandler.DeleteUserCredentialsAsync(connection);
        await _connectionStore.UpdateConnectionAsync(connection);
    }
}
