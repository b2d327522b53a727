/*
 * Backs the certificate import form: three file-dialog commands fill CaFile, PrivateKeyFile and
 * PublicKeyFile, and the import command is given this view model so it can read those paths and
 * Connection. Failures in any of these commands go to ExceptionCallback, which records the message
 * as an error in the shared editor page state and then opens the error modal. The folder of the
 * last chosen file is remembered, so each later dialog opens there.
 */
using System.IO;
using System.Windows;
using System.Windows.Input;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.EditorContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;
using Microsoft.Win32;

namespace Solvelia.SSLVPN.Gui.Pages.Editor;

internal class ImportNewCertificatesControlVm : VmBase
{
    private readonly INavigator _openErrorModalNavigator;
    private readonly EditorPageState _editorPageState;
    private readonly ConnectionObject _connectionObject;

    public Connection Connection => _connectionObject.Connection;

    /// <summary>
    /// Private and without change notification, because only the dialogs read it; it starts empty,
    /// which leaves the first dialog's starting folder to the dialog's default.
    /// </summary>
    private string FileDirectory
    {
        get => _fileDirectory;
        set => _fileDirectory = value;
    }

    public string CaFile
    {
        get => _caFile;
        set
        {
            _caFile = value;
            OnPropertyChanged(nameof(CaFile));
        }
    }

    public string PrivateKeyFile
    {
        get => _privateKeyFile;
        set
        {
            _privateKeyFile = value;
            OnPropertyChanged(nameof(PrivateKeyFile));
        }
    }

    public string PublicKeyFile
    {
        get => _publicKeyFile;
        set
        {
            _publicKeyFile = value;
            OnPropertyChanged(nameof(PublicKeyFile));
        }
    }

    public ICommand CaFileDialogCommand { get; }
    public ICommand PrivateKeyFileDialogCommand { get; }
    public ICommand PublicKeyFileDialogCommand { get; }
    public ICommand ImportCommand { get; }
    public ICommand CancelCommand { get; }

    #region Fields
    private string _fileDirectory = string.Empty;
    private string _caFile = string.Empty;
    private string _privateKeyFile = string.Empty;
    private string _publicKeyFile = string.Empty;

    #endregion
    
    public ImportNewCertificatesControlVm(
        EditorStateContextWrapper editorStateContextWrapper,
        CreateCommand<Action<object>> openFileDialogCommand,
        CreateCommand<ImportNewCertificatesControlVm> importCommand,
        CreateCommand cancelCommand,
        INavigator openErrorModalNavigator)
    {
        _editorPageState = editorStateContextWrapper.EditorPageState;
        _connectionObject = editorStateContextWrapper.ConnectionObject;
        _openErrorModalNavigator = openErrorModalNavigator;
        // All three dialog commands share one error callback and differ only in the setter they
        // wrap.
        CaFileDialogCommand = openFileDialogCommand.Invoke(OpenCaFileDialog, ExceptionCallback);
        PrivateKeyFileDialogCommand = openFileDialogCommand.Invoke(OpenPrivateKeyFileDialog, ExceptionCallback);
        PublicKeyFileDialogCommand = openFileDialogCommand.Invoke(OpenPublicKeyFileDialog, ExceptionCallback);
        // The command receives this instance and reads the chosen paths from it at execution time,
        // not at construction.
        ImportCommand = importCommand.Invoke(this, ExceptionCallback);
        CancelCommand = cancelCommand.Invoke();
    }

    /// <summary>
    /// The error is stored before navigating so the modal shows the new message; it is async void
    /// because it is handed over as a plain callback.
    /// </summary>
    protected async void ExceptionCallback(Exception ex)
    {
        await _editorPageState.SetErrorAsync(errorType: ErrorTypes.ERROR_FAILURE, message: ex.Message);
        _openErrorModalNavigator.Navigate();
    }

    #region Private methods

    /// <summary>
    /// Shared by all three dialog commands: each caller supplies only the property setter, the
    /// title and the filter.
    /// </summary>
    private void OpenFileDialog(Action<string> fileSetter, string title, string filter)
    {
        var dialog = new OpenFileDialog
        {
            Title = title,
            Filter = filter,
            InitialDirectory = FileDirectory
        };
        
        // ShowDialog returns a nullable bool, so "is true" treats both cancel (false) and null as
        // no selection, and the stored path stays unchanged.
        if (dialog.ShowDialog(Application.Current.MainWindow) is true)
        {
            fileSetter.Invoke(dialog.FileName);
            // GetDirectoryName returns null for a root path, so the previous folder is kept; for
            // example, a file in C:\certs makes C:\certs the next starting folder.
            FileDirectory = Path.GetDirectoryName(dialog.FileName) ?? FileDirectory;
        }
    }

    /// <summary>
    /// The parameter is unused; it exists so the method fits the Action&lt;object&gt; the command
    /// factory expects.
    /// </summary>
    private void OpenCaFileDialog(object parameter)
    {
        OpenFileDialog(fileName => CaFile = fileName,
            title: @"Solvelia VPN Client",
            filter: @"Certificates (*.crt *.cert *.pem)|*.crt; *.cert; *.pem|All files (*.*)|*.*");
    }
    
    private void OpenPrivateKeyFileDialog(object parameter)
    {
        OpenFileDialog(fileName => PrivateKeyFile = fileName,
            title: @"Solvelia VPN Client",
            filter: @"Key files (*.key *.pem)|*.key; *.pem|All files (*.*)|*.*");
    }
    
    /// <summary>
    /// Uses the same certificate filter as the CA dialog, not the key-file filter.
    /// </summary>
    private void OpenPublicKeyFileDialog(object parameter)
    {
        OpenFileDialog(fileName => PublicKeyFile = fileName,
            title: @"Solvelia VPN Client",
            filter: @"Certificates (*.crt *.cert *.pem)|*.crt; *.cert; *.pem|All files (*.*)|*.*");
    }
    #endregion

    #region IDisposable implementation

    /// <summary>
    /// No events are subscribed here, so only base disposal is needed.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
    }

    #endregion
}
