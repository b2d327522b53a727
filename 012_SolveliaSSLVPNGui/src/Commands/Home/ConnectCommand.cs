/*
 * Starts a VPN connection for the connection selected on the home page, or sends the user to the
 * modal that must be completed first. ExecuteAsync rejects a missing selection, runs the store's
 * connection-limit check with the multi-connection setting, and then asks
 * CheckPreConnectRequirements whether anything blocks the connect. Only when that returns true
 * does it call the handler and record the attempt in the store. Every blocking case opens a modal
 * instead, and every case except undefined credentials also opens the main layout.
 */
using Solvelia.SSLVPN.Core;
using Aggregates = Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Extensions;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommanContextWrappers;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommandContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.Home;

namespace Solvelia.SSLVPN.Gui.Commands.Home;

internal class ConnectCommand : BaseCommandAsync
{
    private readonly IConnectionStore _connectionStore;
    private readonly IConnectionHandler _connectionHandler;
    private readonly IAppSettingsHandler _appSettingsHandler;
    private readonly SelectedConnectionVm _selectedConnectionVm;

    private readonly INavigator _mainLayoutNavigator;
    private readonly IParameterNavigator<Aggregates.ConnectionObject> _openCredentialsModalNavigator;
    private readonly IParameterNavigator<Aggregates.ConnectionObject> _pinModalNavigator;
    private readonly IParameterNavigator<Aggregates.ConnectionObject> _pinCreateModalNavigator;
    private readonly IParameterNavigator<Aggregates.ConnectionObject> _undefinedCredentialsNavigator;

    /// <summary>
    /// This is read on each access, so it follows whatever the view model currently has selected
    /// rather than a value captured at construction.
    /// </summary>
    private Aggregates.ConnectionObject ConnectionObject => _selectedConnectionVm.ConnectionObject;

    public ConnectCommand(
            HomePageCommandConnetionContextWrapper homePageConnetionContextWrapper,
            IAppSettingsHandler appSettingsHandler,
            SelectedConnectionVm selectedConnectionVm,
            HomePageCommandConnectNavigationContextWrapper homePageCommandNavigationContextWrapper,
            Action<Exception> exception) : base(exception)
    {
        _connectionStore = homePageConnetionContextWrapper.ConnectionStore;
        _connectionHandler = homePageConnetionContextWrapper.ConnectionHandler;

        _appSettingsHandler = appSettingsHandler;
        _selectedConnectionVm = selectedConnectionVm;

        _mainLayoutNavigator = homePageCommandNavigationContextWrapper.MainLayoutNavigator;
        _openCredentialsModalNavigator = homePageCommandNavigationContextWrapper.OpenCredentialsModalNavigator;
        _pinModalNavigator = homePageCommandNavigationContextWrapper.PinModalnavigator;
        _pinCreateModalNavigator = homePageCommandNavigationContextWrapper.PinCreateModalNavigator;
        _undefinedCredentialsNavigator = homePageCommandNavigationContextWrapper.UndefinedCredentialsNavigator;
    }

    protected override async Task ExecuteAsync(object parameter)
    {
        if (ConnectionObject == null)
        {
            throw new Core.Exceptions.InvalidConnectionOperationException(SSLVPN.Enumerations.ErrorCode.CONNECTION_OBJECT_IS_EMPTY, "");
        }

        // This runs before any modal is opened, so the limit applies to the PIN and credential
        // routes as well as to a direct connect.
        _connectionStore.CheckConnectionsLimitReached(_appSettingsHandler.Settings.AllowMultiConnections);

        if (!CheckPreConnectRequirements())
        {
            return;
        }

        await _connectionHandler.ConnectToAsync(ConnectionObject.Connection);
        _connectionStore.ConnectAttemt(ConnectionObject.Id);
    }

    /// <summary>
    /// The checks run in a fixed order: undefined credentials win over PIN creation, PIN creation
    /// over PIN entry, and PIN entry over the credential dialog. The first match navigates and
    /// returns false.
    /// </summary>
    private bool CheckPreConnectRequirements()
    {
        if (ConnectionObject.HasUndefinedUserCredentials())
        {
            _undefinedCredentialsNavigator.Navigate(ConnectionObject);
            return false;
        }

        if (ConnectionObject.ShouldShowPinCreateModal())
        {
            // The attempt is recorded before the modal opens, because ExecuteAsync returns without
            // connecting on this path. The direct path records it after ConnectToAsync instead.
            _connectionStore.ConnectAttemt(ConnectionObject.Id);
            _mainLayoutNavigator.Navigate();
            _pinCreateModalNavigator.Navigate(ConnectionObject);
            return false;
        }

        if (ConnectionObject.HasWireguardPIN())
        {
            _connectionStore.ConnectAttemt(ConnectionObject.Id);
            _mainLayoutNavigator.Navigate();
            _pinModalNavigator.Navigate(ConnectionObject);
            return false;
        }

        if (ConnectionObject.ShouldShowCredentialDialog())
        {
            // The dialog is skipped when both the user name and the password are stored. If either
            // one is missing, the user is sent to the credentials modal.
            if (!ConnectionObject.Connection.HasUserName || !ConnectionObject.Connection.HasUserPass)
            {
                ShowCredentialDialog();
                return false;
            }
        }

        return true;
    }

    private void ShowCredentialDialog()
    {
        if (ConnectionObject == null)
        {
            return;
        }

        _mainLayoutNavigator.Navigate();
        _openCredentialsModalNavigator.Navigate(ConnectionObject);
    }
}
