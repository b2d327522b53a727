/*
 * Backs a modal that asks for the credentials a connection lacks before it connects. The user name
 * and password fields appear only when the connection has none stored, and saving them is offered
 * under restriction and admin rules. The submit command comes from a supplied factory that
 * receives this view model, so the command can read UserNameInput, PasswordInput and
 * SaveCredentials. Exceptions passed to ExceptionCallback store an error in the home page state
 * and then open the error modal.
 */
using System;
using System.Security;
using System.Windows.Input;

using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.ModalContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

internal class CredentialsDialogModalVm : VmBase
{
    #region Fields

    private readonly ApplicationStore _applicationStore;
    private readonly HomePageState _homePageState;
    private readonly ConnectionObject _connectionObject;
    private readonly INavigator _openErrorModalNavigator;

    /// <summary>
    /// Resource key for the title used whenever the connection already has a user name or a
    /// password stored.
    /// </summary>
    private const string ONLY_OTP = "ModalTitleOnlyOtpText";
    #endregion


    #region Properties
    public ConnectionObject ConnectionObject => _connectionObject;
    public global::Solvelia.SSLVPN.Models.Connection Connection => ConnectionObject.Connection;
    public bool IsSystem => _connectionObject.Connection.IsSystemConnection;

    /// <summary>
    /// The full title is used only when both HasUserName and HasUserPass are false. A null
    /// Connection makes each lifted comparison false, so it also gives the OTP title.
    /// </summary>
    public string ModalTitleText
        => Connection?.HasUserName == false && Connection?.HasUserPass == false ?
           "ModalTitleText".GetString() : ONLY_OTP.GetString();

    public bool UserNameIsVisible => Connection != null && Connection.HasUserName == false;

    public bool SaveCrendentialsAllowed
    {
        get
        {
            // Saving is offered only when the user name is typed here and there is either no
            // restrictions object or one that permits credential changes. A system connection also
            // needs IsAdmin.
            if (Connection != null && 
                 Connection.HasUserName == false && 
                (_applicationStore.Restrictions == null || _applicationStore.Restrictions.ConnectionCredentialsModifyAllowed))
                return !Connection.IsSystemConnection || IsAdmin;
            return false;
        }
    }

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

    public bool PasswordIsVisible => Connection != null && Connection.HasUserPass == false;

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

    private bool _saveCredentials = false;
    public bool SaveCredentials
    {
        get => _saveCredentials;
        set
        {
            _saveCredentials = value;
            OnPropertyChanged($"{nameof(SaveCredentials)}");
        }
    }

    public ICommand CloseCommand { get; }
    public ICommand SubmitCommand { get; }
    #endregion Properties


    #region Constructor

    public CredentialsDialogModalVm(
        ApplicationStore applicationStore,
        HomePageModalStateContextWrapper homePageModalStateContextWrapper,
        ConnectionObject connectionObject,
        CreateCommand<CredentialsDialogModalVm> modalConnectCommand,
        CreateCommand cancelModalCommand)
    {
        _applicationStore = applicationStore;
        _homePageState = homePageModalStateContextWrapper.HomePageState;
        _connectionObject = connectionObject;
        _openErrorModalNavigator = homePageModalStateContextWrapper.OpenErrorModalNavigator;

        // The factory gets this instance and ExceptionCallback, so the command works on these
        // inputs and hands its exceptions back here.
        SubmitCommand = modalConnectCommand.Invoke(this, ExceptionCallback);
        CloseCommand = cancelModalCommand.Invoke();
    }

    #endregion Constructor


    #region Private methods

    private async void ExceptionCallback(Exception ex)
    {
        // Only InvalidConnectionOperationException gets its text from its error code through
        // GetErrorString, with its message passed along. Any other exception shows Message as is.
        var msg = ex is InvalidConnectionOperationException ice ?
            ice.ErrorCode.GetErrorString(ice.Message) : ex.Message;

        // Awaited before navigating, so the error is already stored when the error modal opens.
        await _homePageState.SetErrorAsync(
            ErrorTypes.ERROR_FAILURE,
            msg);

        _openErrorModalNavigator.Navigate();
    }

    #endregion Private methods

    #region Public methods

    public override void Dispose()
    {
        UserNameInput = string.Empty;
        // Wipes the old SecureString's characters, then an empty instance replaces it and raises
        // PropertyChanged.
        PasswordInput?.Clear();
        PasswordInput = new SecureString();
        base.Dispose();
    }
    #endregion
}
