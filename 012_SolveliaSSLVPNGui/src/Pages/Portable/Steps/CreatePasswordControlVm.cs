/*
 * View model for the password creation step: it holds the password and its repetition as
 * SecureString values bound from the view, and builds a skip command plus a submit command whose
 * factory receives this view model and an exception callback. When submit fails, the error message
 * is stored on the shared first-start page state and the modal navigator is then triggered.
 */
using System;
using System.Security;
using System.Windows.Input;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Pages.Portable.Steps;

internal class CreatePasswordControlVm : VmBase
{
    private readonly PortableFirstStartPageState _portableFirstStartPageState;
    private readonly INavigator _openModalNavigator;

    private SecureString _passwordInput       = new();
    private SecureString _passwordInputRepeat = new();

    public SecureString PasswordInput
    {
        get => _passwordInput;
        set
        {
            _passwordInput = value;
            OnPropertyChanged();
        }
    }

    public SecureString PasswordInputRepeat
    {
        get => _passwordInputRepeat;
        set
        {
            _passwordInputRepeat = value;
            OnPropertyChanged();
        }
    }

    public ICommand SkipCommand   { get; }
    public ICommand SubmitCommand { get; }

    public CreatePasswordControlVm(
        PortableFirstStartPageState portableFirstStartPageState,
        INavigator openModalNavigator,
        CreateCommand createSkipCommand,
        CreateCommand<CreatePasswordControlVm> createNextCommand)
    {
        _portableFirstStartPageState = portableFirstStartPageState;
        _openModalNavigator          = openModalNavigator;
        SkipCommand                  = createSkipCommand.Invoke();
        SubmitCommand                = createNextCommand.Invoke(this, ExceptionCallback);
    }

    #region Private Methods

    /// <summary>
    /// Being async void, the command does not await this, and navigation runs only after the error
    /// has been stored.
    /// </summary>
    private async void ExceptionCallback(Exception ex)
    {
        await _portableFirstStartPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
        _openModalNavigator.Navigate();
    }

    #endregion

    #region Public Methods

    public override void Dispose()
    {
        // Each buffer is cleared before it is replaced, so the typed characters are wiped rather
        // than left in an abandoned instance.
        PasswordInput?.Clear();
        PasswordInput = new SecureString();

        PasswordInputRepeat?.Clear();
        PasswordInputRepeat = new SecureString();

        base.Dispose();
    }

    #endregion
}
