/*
 * Holds the key pair import form values, with the private key as a SecureString and the public and
 * preshared keys as plain strings, and hands itself to the import command, which reads them
 * together with Connection. Command failures are recorded as an error in the editor page state,
 * and the error modal is then opened. Dispose disposes the private key held at that time.
 */
using System.Security;
using System.Windows.Input;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.EditorContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Pages.Editor;

internal class ImportNewKeyPairControlVm : VmBase
{
    private readonly INavigator _openErrorModalNavigator;
    private readonly EditorPageState _editorPageState;
    private readonly ConnectionObject _connectionObject;

    public Connection Connection => _connectionObject.Connection;

    /// <summary>
    /// The setter replaces the reference, so Dispose only affects the SecureString assigned last.
    /// </summary>
    public SecureString PrivateKey
    {
        get => _privateKey;
        set
        {
            _privateKey = value;
            OnPropertyChanged(nameof(PrivateKey));
        }
    }

    public string PublicKey
    {
        get => _publicKey;
        set
        {
            _publicKey = value;
            OnPropertyChanged(nameof(PublicKey));
        }
    }
    
    public string PresharedKey
    {
        get => _presharedKey;
        set
        {
            _presharedKey = value;
            OnPropertyChanged(nameof(PresharedKey));
        }
    }

    public ICommand ImportCommand { get; }
    public ICommand CancelCommand { get; }

    #region Fields

    /// <summary>
    /// Starts as an empty SecureString rather than null, so Dispose and length checks need no null
    /// guard.
    /// </summary>
    private SecureString _privateKey = new();
    private string _publicKey = string.Empty;
    private string _presharedKey = string.Empty;

    #endregion

    public ImportNewKeyPairControlVm(
        EditorStateContextWrapper editorStateContextWrapper,
        CreateCommand<ImportNewKeyPairControlVm> importCommand,
        CreateCommand cancelCommand,
        INavigator openErrorModalNavigator)
    {
        _openErrorModalNavigator = openErrorModalNavigator;
        _editorPageState = editorStateContextWrapper.EditorPageState;
        _connectionObject = editorStateContextWrapper.ConnectionObject;
        ImportCommand = importCommand.Invoke(this, ExceptionCallback);
        CancelCommand = cancelCommand.Invoke();
    }
    
    /// <summary>
    /// The message is set before navigating so the error modal shows it.
    /// </summary>
    protected async void ExceptionCallback(Exception ex)
    {
        await _editorPageState.SetErrorAsync(errorType: ErrorTypes.ERROR_FAILURE, message: ex.Message);
        _openErrorModalNavigator.Navigate();
    }

    #region IDisposable implementation

    public override void Dispose()
    {
        // After this, any further use of the SecureString throws ObjectDisposedException, so
        // nothing may read PrivateKey once the view model is disposed.
        PrivateKey.Dispose();
        base.Dispose();
    }

    #endregion
}
