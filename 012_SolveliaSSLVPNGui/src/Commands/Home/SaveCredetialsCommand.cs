/*
 * Saves a user name and password entered in the edit-credentials modal onto a connection, then
 * closes the modal. The command subscribes to the modal's property changes to refresh its enabled
 * state, and it enables itself only when a password is present. It removes the subscription as
 * soon as it executes. Execution validates the connection and both inputs, stores the credentials
 * through the handler, passes a new Connection built from the modal's connection to the store, and
 * closes the modal.
 */
using System.ComponentModel;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommanContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.Gui.Commands.Home;

internal class SaveCredetialsCommand : BaseCommandAsync
{
    private readonly IConnectionStore _connectionStore;
    private readonly IConnectionHandler _connectionHandler;

    private readonly EditCredentialModalVm _editCredentialModalVm;
    private readonly INavigator _closeModalNavigator;

    public SaveCredetialsCommand(
                HomePageCommandConnetionContextWrapper homePageConnetionContextWrapper,
                EditCredentialModalVm editCredentialModalVm,
                INavigator closeModalNavigator,
                Action<Exception> exception) : base(exception)
    {
        _connectionStore = homePageConnetionContextWrapper.ConnectionStore;
        _editCredentialModalVm = editCredentialModalVm;

        _connectionHandler = homePageConnetionContextWrapper.ConnectionHandler;

        _closeModalNavigator = closeModalNavigator;

        RegisterEvents();
    }

    private void RegisterEvents()
    {
        _editCredentialModalVm.PropertyChanged += OnViemModelPropertyChanged;
    }

    private void UnregisterEvents()
    {
        _editCredentialModalVm.PropertyChanged -= OnViemModelPropertyChanged;
    }

    private void OnViemModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is null)
        {
            return;
        }

        // A change to either input raises CanExecuteChanged, but only while the user name field
        // holds text.
        if ((e.PropertyName.Equals(nameof(_editCredentialModalVm.UserNameInput), StringComparison.Ordinal) && _editCredentialModalVm.UserNameInput.Length > 0) ||
            (e.PropertyName.Equals(nameof(_editCredentialModalVm.PasswordInput), StringComparison.Ordinal) && _editCredentialModalVm.UserNameInput.Length > 0))
        {
            OnCanExecuteChanged();
        }
    }

    public override bool CanExecute(object parameter)
    {
        // Only the password controls whether the command is enabled. An empty user name is caught
        // instead by the check in ExecuteAsync.
        return _editCredentialModalVm.PasswordInput.Length != 0 && base.CanExecute(parameter);
    }

    protected override async Task ExecuteAsync(object parameter)
    {
        // The subscription is removed before validation, so a run that throws still stops further
        // CanExecute refreshes from this view model.
        UnregisterEvents();

        if (_editCredentialModalVm?.Connection == null)
        {
            throw new ArgumentException("Failed saving credentials, connection was (null)");
        }

        if (string.IsNullOrEmpty(_editCredentialModalVm.UserNameInput))
        {
            throw new ArgumentException("Failed saving credentials, username is empty");
        }

        if (_editCredentialModalVm.PasswordInput.Length <= 0)
        {
            throw new ArgumentException("Failed saving credentials, password is empty");
        }

        // The handler save, the store update and the modal close run in this order, so a failure
        // in the handler call leaves the modal open.
        await _connectionHandler.UpdateCredentialsAsync(_editCredentialModalVm.Connection, SecureStringConverter.ConvertToSecureString(_editCredentialModalVm.UserNameInput), _editCredentialModalVm.PasswordInput);
        Connection updatedConnection = new(_editCredentialModalVm.Connection);
        await _connectionStore.UpdateConnectionAsync(updatedConnection);
        _closeModalNavigator.Navigate();
    }
}
