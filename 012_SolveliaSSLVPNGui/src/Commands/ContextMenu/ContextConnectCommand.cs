/*
 * Runs the context-menu connect action for one connection captured from the context wrapper.
 * ExecuteAsync closes the menu and rejects a null connection. It then asks the connection store to
 * check the connection limit against the multi-connection setting and runs
 * CheckPreConnectRequirements. Only when that returns true does it connect through the connection
 * handler and record the attempt in the store. Each unmet requirement navigates to a modal instead
 * of connecting: undefined credentials, PIN creation, PIN entry or credentials. The constructor
 * only copies dependencies out of the three wrappers, so every field stays fixed for the command's
 * lifetime.
 */
using System;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.Core.Extensions;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommanContextWrappers;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommandContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Commands.ContextMenu;

internal class ContextConnectCommand : BaseCommandAsync
{
    private readonly IConnectionStore _connectionStore;
    private readonly IConnectionHandler _connectionHandler;
    private readonly IAppSettingsHandler _appSettingsHandler;

    private readonly ConnectionObject? _connectionObject;
    private readonly VmBase _vmbase;
    private readonly INavigator _mainLayoutNavigator;
    private readonly IParameterNavigator<ConnectionObject> _openCredentialsModalNavigator;
    private readonly IParameterNavigator<ConnectionObject> _pinModalNavigator;
    private readonly IParameterNavigator<ConnectionObject> _pinCreateModalNavigator;
    private readonly IParameterNavigator<ConnectionObject?> _undefinedCredentialsNavigator;

    public ContextConnectCommand(
        HomePageCommandConnetionContextWrapper homePageConnetionContextWrapper,
        IAppSettingsHandler appSettingsHandler,
        HomePageCommandContexMenuContextWrapper homePageCommandContexMenuContextWrapper,
        HomePageCommandConnectNavigationContextWrapper homePageCommandNavigationContextWrapper,
        Action<Exception>? exception)
        : base(exception)
    {
        _connectionStore = homePageConnetionContextWrapper.ConnectionStore;
        _connectionHandler = homePageConnetionContextWrapper.ConnectionHandler;
        _appSettingsHandler = appSettingsHandler;
        _connectionObject = homePageCommandContexMenuContextWrapper.ConnectionObject;
        _vmbase = homePageCommandContexMenuContextWrapper.VmBase;
        _mainLayoutNavigator = homePageCommandNavigationContextWrapper.MainLayoutNavigator;
        _openCredentialsModalNavigator = homePageCommandNavigationContextWrapper.OpenCredentialsModalNavigator;
        _pinModalNavigator = homePageCommandNavigationContextWrapper.PinModalnavigator;
        _pinCreateModalNavigator = homePageCommandNavigationContextWrapper.PinCreateModalNavigator;
        _undefinedCredentialsNavigator = homePageCommandNavigationContextWrapper.UndefinedCredentialsNavigator;
    }

    protected override async Task ExecuteAsync(object parameter)
    {
        _vmbase.ContextMenuIsOpen = false;

        if (_connectionObject is null)
        {
            throw new InvalidConnectionOperationException(ErrorCode.CONNECTION_OBJECT_IS_EMPTY, "");
        }

        // The limit is checked before the requirement checks. Any exception from this call ends
        // execution before a modal is shown or a connection is tried.
        _connectionStore.CheckConnectionsLimitReached(_appSettingsHandler.Settings.AllowMultiConnections);

        if (!CheckPreConnectRequirements())
        {
            return;
        }

        // The attempt is recorded only after ConnectToAsync completes. If that call throws, the
        // store is not updated.
        await _connectionHandler.ConnectToAsync(_connectionObject.Connection);
        _connectionStore.ConnectAttemt(_connectionObject.Id);
    }

    /// <summary>
    /// The checks run in a fixed order, and the first one that matches navigates and returns false.
    /// For example, a connection with undefined user credentials that also has a PIN set gets only
    /// the undefined-credentials modal.
    /// </summary>
    private bool CheckPreConnectRequirements()
    {
        if (_connectionObject!.HasUndefinedUserCredentials())
        {
            // Unlike the other branches, this one does not navigate to the main layout first.
            _undefinedCredentialsNavigator.Navigate(_connectionObject);
            return false;
        }

        // If pin is not set yet, show pin create modal
        if (_connectionObject!.ShouldShowPinCreateModal())
        {
            _mainLayoutNavigator.Navigate();
            _pinCreateModalNavigator.Navigate(_connectionObject);
            return false;
        }

        // if pin is set
        if (_connectionObject.HasWireguardPIN())
        {
            _mainLayoutNavigator.Navigate();
            _pinModalNavigator.Navigate(_connectionObject);
            return false;
        }

        // without credentials do not connect. show credentials dialog!
        if (_connectionObject.ShouldShowCredentialDialog())
        {
            // Even when the dialog should be shown, it opens only if the user name or the password
            // is missing. With both present, execution falls through and returns true.
            if (!_connectionObject.Connection.HasUserName || !_connectionObject.Connection.HasUserPass)
            {
                this.ShowCredentialDialog();
                return false;
            }
        }

        return true;
    }

    private void ShowCredentialDialog()
    {
        // Repeats the null check from ExecuteAsync, since this private method is reached only
        // after that check. On null it returns without navigating.
        if (_connectionObject is null)
        {
            return;
        }

        _mainLayoutNavigator.Navigate();

        _openCredentialsModalNavigator.Navigate(_connectionObject);
    }
}
