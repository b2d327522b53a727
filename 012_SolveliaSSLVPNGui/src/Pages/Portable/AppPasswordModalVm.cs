/*
 * View model for a password prompt modal: it holds the typed password as a SecureString plus an
 * error text, and gets its close and submit commands from factory delegates passed in. The submit
 * factory receives this view model and a callback, so a failing submit sets ErrorMessage to the
 * invalid-password string for the view to show.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Windows.Input;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Inputs;

namespace Solvelia.SSLVPN.Gui.Pages.Portable;

internal class AppPasswordModalVm : VmBase
{
    #region Private Properties

    private SecureString _passwordInput = new();
    private string _errorMessage        = string.Empty;

    #endregion

    #region Public Properties

    public SecureString PasswordInput
    {
        get => _passwordInput;
        set
        {
            _passwordInput = value;
            OnPropertyChanged();
        }
    }

    public string ErrorMessage
    {
        get => _errorMessage;
        set
        {
            _errorMessage = value;
            OnPropertyChanged();
        }
    }

    #endregion

    #region Commands

    public ICommand CloseCommand  { get; }
    public ICommand SubmitCommand { get; }

    #endregion

    public AppPasswordModalVm(
        CreateCommand createCloseCommand,
        CreateCommand<AppPasswordModalVm> createSubmitCommand)
    {
        CloseCommand  = createCloseCommand.Invoke();
        SubmitCommand = createSubmitCommand.Invoke(this, ExceptionCallback);
    }

    #region Private Methods

    [SuppressMessage("ReSharper", "VoidMethodAnnotatedWithAttribute")]
    private void ExceptionCallback(Exception ex)
    {
        // The exception itself is ignored; any submit failure is reported as an invalid password.
        ErrorMessage = ErrorCode.PASSWORD_INVALID.GetErrorString();
    }

    #endregion

    #region Public Methods

    public override void Dispose()
    {
        // Clearing before replacing wipes the old buffer's characters instead of only dropping the
        // reference to it.
        PasswordInput?.Clear();
        PasswordInput = new SecureString();

        base.Dispose();
    }

    #endregion
}
