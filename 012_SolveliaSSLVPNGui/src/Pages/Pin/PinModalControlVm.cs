/*
 * Holds the state and commands behind the PIN modal: the connection whose name is the title,
 * whether the PIN is hidden, and an inline error message. The PinCreationTypes value picks both
 * the description text and whether SubmitCommand submits or creates a PIN. Both commands report
 * failures through ExceptionCallback, which either shows the message inline or hands it to the
 * home page error modal.
 */
using System;
using System.Security;
using System.Windows.Input;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.ModalContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Pages.Pin;

internal class PinModalControlVm : VmBase
{
    private readonly HomePageState _homePageState;
    private readonly ConnectionObject _connectionObject;
    private readonly INavigator _errorMessageModalNavigator;
    private readonly PinCreationTypes _pinCreationTypes;

    /// <summary>
    /// Holds one slot per digit box of the control; Dispose clears every slot.
    /// </summary>
    public SecureString[] PinInput { get; set; } = new SecureString[6];

    private ConnectionObject ConnectionObject => _connectionObject;
    public Connection? Connection => ConnectionObject?.Connection;

    public string TitleText => Connection?.Name ?? string.Empty;

    public string DescriptionText
    {
        get
        {
            // Only Create gets the creation text; Submit and any other value get the submit text.
            return _pinCreationTypes switch
            {
                PinCreationTypes.Create =>
                    ApplicationResourceExtension.GetString("PinCreationDescriptionText"),
                _ => ApplicationResourceExtension.GetString("PinSubmitDescriptionText"),
            };
        }
    }

    public bool HidePinInput
    {
        get => _hidePinInput;
        set
        {
            _hidePinInput = value;
            OnPropertyChanged();
        }
    }

    public string ErrorMessage => _errorMessage;

    private string _errorMessage = string.Empty;
    /// <summary>
    /// Starts true, matching the control, which shows its hidden row first.
    /// </summary>
    private bool _hidePinInput = true;

    public ICommand CloseCommand { get; }
    public ICommand SubmitCommand { get; }

    public PinModalControlVm(PinCreationTypes pinCreationTypes,
        HomePageModalStateContextWrapper homePageModalStateContextWrapper,
        ConnectionObject connectionObject,
        PinModalCommandContextWrapper pinModalCommandContextWrapper)
    {
        _pinCreationTypes = pinCreationTypes;
        _homePageState = homePageModalStateContextWrapper.HomePageState;
        _connectionObject = connectionObject;
        _errorMessageModalNavigator = homePageModalStateContextWrapper.OpenErrorModalNavigator;
        CloseCommand = pinModalCommandContextWrapper.CloseCommand();
        // Only Submit gets the submit command; every other value, including Create, gets the
        // create command. Both receive this view model and ExceptionCallback.
        SubmitCommand =
            pinCreationTypes == PinCreationTypes.Submit
                ? pinModalCommandContextWrapper.SubmitCommand(this, ExceptionCallback)
                : pinModalCommandContextWrapper.CreateCommand(this, ExceptionCallback);
    }

    /// <summary>
    /// Routes command failures: a PIN_NOT_FOUND operation error stays in the modal as ErrorMessage,
    /// and every other failure sets an error on the home page state and opens the error modal.
    /// </summary>
    private async void ExceptionCallback(Exception ex)
    {
        if (ex is not Core.Exceptions.OperationException oex)
        {
            // SetErrorAsync is awaited before Navigate, so the error is stored before the error
            // modal opens; for exceptions that are not operation errors, the message is carried
            // inside an internal-error text.
            await _homePageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE,
                ApplicationResourceExtension.GetErrorString(SSLVPN.Enumerations.ErrorCode.INTERNAL_ERROR, ex.Message));
            _errorMessageModalNavigator.Navigate();
            return;
        }

        switch (oex.ErrorCode)
        {
            case SSLVPN.Enumerations.ErrorCode.PIN_NOT_FOUND:
                _errorMessage = ApplicationResourceExtension.GetErrorString(oex.ErrorCode);
                // ErrorMessage has no setter, so the change is announced by name after the field
                // is written.
                OnPropertyChanged(nameof(ErrorMessage));
                break;
            default:
                await _homePageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE,
                    ApplicationResourceExtension.GetErrorString(oex.ErrorCode));
                _errorMessageModalNavigator.Navigate();
                break;
        }
    }

    public override void Dispose()
    {
        // Sets all six slots to null before base disposal, dropping the view model's references to
        // the PIN strings.
        Array.Clear(PinInput, 0, PinInput.Length);
        base.Dispose();
    }
}
