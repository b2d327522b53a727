/*
 * Backs a modal for editing a connection's stored credentials, holding the typed user name and
 * password for the save command. A supplied factory creates that command from this view model and
 * ExceptionCallback. The callback stores the exception message as a failure error in the home page
 * state, then opens the error modal. Dispose empties both inputs before the base disposal.
 */
using System;
using System.Security;
using System.Windows.Input;

using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.ModalContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Pages.Home;


internal class EditCredentialModalVm : VmBase
{
    #region Fields

    private readonly HomePageState _homePageState;
    private readonly ConnectionObject _connectionObject;
    private readonly INavigator _openErrorModalNavigator;

    #endregion

    #region Properties
    private ConnectionObject ConnectionObject => _connectionObject;
    public global::Solvelia.SSLVPN.Models.Connection Connection => ConnectionObject.Connection;
    public bool IsSystem => _connectionObject.Connection.IsSystemConnection;



    private string _userNameInput = string.Empty;
    public string UserNameInput
    {
        get => _userNameInput;
        set
        {
            _userNameInput = value;
            OnPropertyChanged($"{nameof(UserNameInput)}");
        }
    }

    private SecureString _passwordInput = new();
    public SecureString PasswordInput
    {
        get => _passwordInput;
        set
        {
            _passwordInput = value;
            OnPropertyChanged($"{nameof(PasswordInput)}");
        }
    }

    public ICommand CloseCommand { get; }
    public ICommand SubmitCommand { get; }

    #endregion Properties

    #region Constructor

    public EditCredentialModalVm(
        HomePageModalStateContextWrapper homePageModalStateContextWrapper,
        ConnectionObject connectionObject,

        CreateCommand<EditCredentialModalVm> modalSaveCommand,
        CreateCommand cancelModalCommand)
    {
        _homePageState = homePageModalStateContextWrapper.HomePageState;
        _connectionObject = connectionObject;
        _openErrorModalNavigator = homePageModalStateContextWrapper.OpenErrorModalNavigator;

        // Passing this lets the command read UserNameInput and PasswordInput when it runs.
        SubmitCommand = modalSaveCommand.Invoke(this, ExceptionCallback);
        CloseCommand = cancelModalCommand.Invoke();
    }
    #endregion Constructor


    #region Private methods

    private async void ExceptionCallback(Exception ex)
    {
        // The raw exception message is stored, and the call is awaited before navigating so the
        // error modal opens with it already set.
        await _homePageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
        _openErrorModalNavigator.Navigate();
    }

    #endregion Private methods

    #region Public methods
    public override void Dispose()
    {
        UserNameInput = string.Empty;
        // Wipes the old SecureString's characters, then a new empty instance replaces it and
        // raises PropertyChanged for bound views.
        PasswordInput?.Clear();
        PasswordInput = new SecureString();
        base.Dispose();
    }
    #endregion
}
