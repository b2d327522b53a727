/*
 * Connects using credentials typed into the credentials dialog, optionally saving them first. The
 * command listens to the dialog view model so that its enabled state follows the user name and
 * password inputs, and it stops listening as soon as it executes. Execution checks the selection
 * and the connection limit, saves the credentials when asked, connects with a temporary connection
 * that merges stored and typed values, closes the modal, and records the attempt.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommanContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.Gui.Commands.Home;

internal class ModalConnectCommand : BaseCommandAsync
{
    private readonly CredentialsDialogModalVm _credentialsDialogModalVm;
    private readonly IConnectionStore _connectionStore;
    private readonly IConnectionHandler _connectionHandler;
    private readonly IAppSettingsHandler _appSettingsHandler;
    private readonly INavigator _closeModalNavigator;

    public ModalConnectCommand(
                CredentialsDialogModalVm credentialsDialogModalVm,
                HomePageCommandConnetionContextWrapper homePageConnetionContextWrapper,
                IAppSettingsHandler appSettingsHandler,
                INavigator closeModalNavigator,
                Action<Exception> exception) : base(exception)
    {
        _credentialsDialogModalVm = credentialsDialogModalVm;

        _connectionStore = homePageConnetionContextWrapper.ConnectionStore;
        _connectionHandler = homePageConnetionContextWrapper.ConnectionHandler;

        _appSettingsHandler = appSettingsHandler;
        _closeModalNavigator = closeModalNavigator;

        // Subscribing in the constructor lets CanExecute be refreshed from the first keystroke.
        // The subscription is removed in ExecuteAsync.
        RegisterEvents();
    }

    private void RegisterEvents()
    {
        _credentialsDialogModalVm.PropertyChanged += OnViemModelPropertyChanged;
    }

    private void UnregisterEvents()
    {
        _credentialsDialogModalVm.PropertyChanged -= OnViemModelPropertyChanged;
    }

    private void OnViemModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is null)
        {
            return;
        }

        CredentialsDialogModalVm viewModel = _credentialsDialogModalVm;

        // Only a change to a visible input can alter CanExecute, so edits to hidden fields do not
        // raise CanExecuteChanged.
        if ((e.PropertyName.Equals(nameof(viewModel.UserNameInput), StringComparison.Ordinal) && viewModel.UserNameIsVisible) ||
            (e.PropertyName.Equals(nameof(viewModel.PasswordInput), StringComparison.Ordinal) && viewModel.PasswordIsVisible))
        {
            OnCanExecuteChanged();
        }
    }

    /// <summary>
    /// Every visible field must be filled, and hidden fields are ignored. For example, with the
    /// user name hidden and the password visible but empty, the result is false. Typing one
    /// password character makes the second condition true, and the result then defers to the base
    /// class.
    /// </summary>
    public override bool CanExecute(object parameter)
    {
        CredentialsDialogModalVm viewModel = _credentialsDialogModalVm;

        if (viewModel.UserNameIsVisible && !string.IsNullOrEmpty(viewModel.UserNameInput) &&
            viewModel.PasswordIsVisible && viewModel.PasswordInput.Length != 0)
        {
            return base.CanExecute(parameter);
        }

        if ((!viewModel.UserNameIsVisible || !string.IsNullOrEmpty(viewModel.UserNameInput)) &&
           (!viewModel.PasswordIsVisible || viewModel.PasswordInput.Length != 0))
        {
            return base.CanExecute(parameter);
        }

        return !viewModel.UserNameIsVisible && !viewModel.PasswordIsVisible && base.CanExecute(parameter);
    }

    private async Task ConnectAsync(Connection connectionToConnect)
    {
        // Stored credentials take priority over typed ones, and each value is copied so the
        // temporary connection owns its own instances. For example, a connection with a stored
        // user name but no stored password uses the stored name and the typed password.
        Connection temporaryConnection = new(connectionToConnect)
        {
            UserName = connectionToConnect.HasUserName ? connectionToConnect.UserName?.Copy() : SecureStringConverter.ConvertToSecureString(_credentialsDialogModalVm.UserNameInput).Copy(),
            UserPass = connectionToConnect.HasUserPass ? connectionToConnect.UserPass?.Copy() : _credentialsDialogModalVm.PasswordInput.Copy()
        };

        await _connectionHandler.ConnectToAsync(temporaryConnection);
        _closeModalNavigator.Navigate();
    }

    [ExcludeFromCodeCoverage]
    protected override async Task ExecuteAsync(object parameter)
    {
        // The subscription is removed first, so even a run that throws below leaves the command no
        // longer tracking the inputs.
        UnregisterEvents();

        if (_credentialsDialogModalVm?.Connection == null)
        {
            throw new Core.Exceptions.InvalidConnectionOperationException(SSLVPN.Enumerations.ErrorCode.CONNECTION_OBJECT_IS_EMPTY, "");
        }

        // For example, with multi-connections off and one connection in progress, the second
        // condition holds and the error carries 1. With multi-connections on, five connections
        // already in progress block the connect and the error carries 5.
        if (_connectionStore.ConnectionsInProgressCount >= 5 ||
            (_connectionStore.ConnectionsInProgressCount >= 1 && !_appSettingsHandler.Settings.AllowMultiConnections))
        {
            int maximumConnections = _appSettingsHandler.Settings.AllowMultiConnections ? 5 : 1;
            throw new Core.Exceptions.InvalidConnectionOperationException(SSLVPN.Enumerations.ErrorCode.CONNHANDLER_LIMIT_REACHED, maximumConnections.ToString());
        }

        if (_credentialsDialogModalVm.SaveCredentials)
        {
            await _connectionHandler.UpdateCredentialsAsync(_credentialsDialogModalVm.Connection, SecureStringConverter.ConvertToSecureString(_credentialsDialogModalVm.UserNameInput).Copy(), _credentialsDialogModalVm.PasswordInput.Copy());
            // After the handler saves the credentials, a new Connection built from the dialog's
            // connection is handed to the store.
            Connection updatedConnection = new(_credentialsDialogModalVm.Connection);
            await _connectionStore.UpdateConnectionAsync(updatedConnection);
        }

        await ConnectAsync(_credentialsDialogModalVm.Connection);
        _connectionStore.ConnectAttemt(_credentialsDialogModalVm.Connection.Id);
    }
}
