/*
 * Renames a connection from the rename modal after validating the new name. The name, read from
 * the modal's UserNameInput, must pass the ASCII and Windows naming checks and must not match any
 * stored connection name. Only then is it assigned, saved to the store and the handler, announced
 * through the store's renamed event, and the modal closed.
 */
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommanContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Commands.Home;

internal class SaveConnectionNameCommand : BaseCommandAsync
{
    private readonly RenameConnectionModalVm _editConnectionNameModalVm;
    private readonly IConnectionHandler _connectionHandler;
    private readonly IConnectionStore _connectionStore;
    private readonly INavigator _closeModalNavigator;

    public SaveConnectionNameCommand(HomePageCommandConnetionContextWrapper homePageCommandConnetionContextWrapper, INavigator closeModalNavigator, RenameConnectionModalVm excludeSSIDModalControlVm, Action<Exception> executingException)
        : base(executingException)
    {
        _editConnectionNameModalVm = excludeSSIDModalControlVm;
        _connectionHandler = homePageCommandConnetionContextWrapper.ConnectionHandler;

        _connectionStore = homePageCommandConnetionContextWrapper.ConnectionStore;
        _closeModalNavigator = closeModalNavigator;
    }

    /// <summary>
    /// Any exception from either validator is replaced by a plain Exception carrying the matching
    /// dialog error string, so callers see only that message. The ASCII check runs first.
    /// </summary>
    private void CheckNamingConvention(string connectionName)
    {
        try
        {
            connectionName.ValidateASCII();
        }
        catch
        {
            throw new Exception(SSLVPN.Enumerations.ErrorCode.DIALOG_RENAME_ERROR_ASCII.GetErrorString());
        }

        try
        {
            connectionName.ValidateWindowsConventions();
        }
        catch
        {
            throw new Exception(SSLVPN.Enumerations.ErrorCode.DIALOG_RENAME_ERROR_WINDOWS_CONVENTION.GetErrorString());
        }
    }

    private void CheckAlreadyExisting(string connnectionName)
    {
        // The comparison is exact and case-sensitive, and it includes the connection being
        // renamed, so keeping its current name also throws.
        if (_connectionStore.Connections.Where(connection => connection.Connection.Name == connnectionName).Any())
        {
            throw new Exception(SSLVPN.Enumerations.ErrorCode.DIALOG_RENAME_ERROR_ALREADY_EXISTING.GetErrorString());
        }
    }

    protected override async Task ExecuteAsync(object parameter)
    {
        Connection? connection = _editConnectionNameModalVm.Connection;

        if (connection == null)
        {
            throw new ArgumentException(SSLVPN.Enumerations.ErrorCode.DIALOG_RENAME_ERROR_NULL.GetErrorString());
        }

        string connectionName = _editConnectionNameModalVm.UserNameInput;
        CheckNamingConvention(connectionName);
        CheckAlreadyExisting(connectionName);

        // The name is assigned only after both checks pass, so a rejected name leaves the
        // connection unchanged.
        connection.Name = connectionName;

        await _connectionStore.UpdateConnectionAsync(connection);
        await _connectionHandler.UpdateConnectionAsync(connection);
        // The renamed event is raised only after both updates complete.
        await _connectionStore.InvokeConnectionRenamedEvent(connection);

        _closeModalNavigator.Navigate();
    }
}
