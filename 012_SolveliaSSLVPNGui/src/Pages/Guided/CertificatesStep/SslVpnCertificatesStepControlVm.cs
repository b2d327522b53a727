/*
 * Backs the certificates step of the guided connection setup. Each file picker writes the chosen
 * path into the GuidedStepsControlState taken from the context wrapper, and the static key choice
 * (Off, TLS-crypt, TLS-auth) is stored on that state's ConnectionCreationObject. Every change
 * re-raises NextCommandIsEnabled, so the Next command follows whether the required files are
 * present. Commands are built by factory delegates passed to the constructor. Failures become an
 * error on GuidedPageState, after which the error modal is opened.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Exceptions;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.GuidedContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Pages.Guided.CertificatesStep;

internal class SslVpnCertificatesStepControlVm : VmBase
{
    #region Private members
    private readonly GuidedPageState _guidedPageState;
    /// <summary>
    /// Not owned here; it comes from the context wrapper and holds both the connection being built
    /// and the last browsing directory.
    /// </summary>
    private readonly GuidedStepsControlState _guidedStepsControlState;
    private readonly INavigator _openModalNavigator;
    #endregion

    #region UI Properties
    /// <summary>
    /// Collapsed when the static key type is Off and Visible for the other two types;
    /// OnKeySelectionChanged raises it because it derives from IsOff.
    /// </summary>
    public Visibility KeyTypeVisiblity => IsOff ? Visibility.Collapsed : Visibility.Visible;
    #endregion

    #region File Services
    /// <summary>
    /// Starting folder for every file dialog. It is stored in the step state rather than in this
    /// class and is updated after each confirmed pick.
    /// </summary>
    private string FileDirectory
    {
        get => _guidedStepsControlState.FileDirectory;
        set => _guidedStepsControlState.FileDirectory = value;
    }
    #endregion

    #region Properties
    public string CaFile
    {
        get => _guidedStepsControlState.ConnectionCreationObject.CaFile;
        // The path is stored through SetCaPath on the state. NextCommandIsEnabled is raised as
        // well because it checks this path; the other three file properties follow the same
        // pattern.
        set
        {
            _guidedStepsControlState.SetCaPath(value);
            OnPropertyChanged();
            OnPropertyChanged("NextCommandIsEnabled");
        }
    }

    public string PrivateKeyFile
    {
        get => _guidedStepsControlState.ConnectionCreationObject.PrivateKeyFile;
        set
        {
            _guidedStepsControlState.SetPrivateKeyPath(value);
            OnPropertyChanged();
            OnPropertyChanged("NextCommandIsEnabled");
        }
    }

    public string PublicKeyFile
    {
        get => _guidedStepsControlState.ConnectionCreationObject.PublicKeyFile;
        set
        {
            _guidedStepsControlState.SetPublicKeyPath(value);
            OnPropertyChanged();
            OnPropertyChanged("NextCommandIsEnabled");
        }
    }

    public string TlsFile
    {
        get => _guidedStepsControlState.ConnectionCreationObject.TlsFile;
        set
        {
            _guidedStepsControlState.SetTlsPath(value);
            OnPropertyChanged();
            OnPropertyChanged("NextCommandIsEnabled");
        }
    }

    public bool TlsAuthEnabled { get; set; } = true;

    public bool IsOff
    {
        get => _guidedStepsControlState.ConnectionCreationObject.StaticKeyTypeEnum == StaticKeyTypeEnum.Off;
        // Any assignment, true or false, selects Off because the incoming value is not read, so
        // the three Is* setters act as one choice among three. OnKeySelectionChanged then
        // refreshes everything that depends on the choice.
        set
        {
            _guidedStepsControlState.ConnectionCreationObject.StaticKeyTypeEnum = StaticKeyTypeEnum.Off;
            OnKeySelectionChanged();
        }
    }

    public bool IsTlsCrypt
    {
        get => _guidedStepsControlState.ConnectionCreationObject.StaticKeyTypeEnum == StaticKeyTypeEnum.TlsCrypt;
        set
        {
            _guidedStepsControlState.ConnectionCreationObject.StaticKeyTypeEnum = StaticKeyTypeEnum.TlsCrypt;
            OnKeySelectionChanged();
        }
    }

    public bool IsTlsAuth
    {
        get => _guidedStepsControlState.ConnectionCreationObject.StaticKeyTypeEnum == StaticKeyTypeEnum.TlsAuth;
        set
        {
            _guidedStepsControlState.ConnectionCreationObject.StaticKeyTypeEnum = StaticKeyTypeEnum.TlsAuth;
            OnKeySelectionChanged();
        }
    }

    public bool TlsCryptIsEnabled => true;
    public bool OffIsEnabled => true;

    /// <summary>
    /// True only when the CA, private key and public key paths are all non-empty and the static key
    /// input is complete. For example, with Off selected and no TLS file the first three paths are
    /// enough, while with TLS-crypt an empty TlsFile keeps Next disabled.
    /// </summary>
    public bool NextCommandIsEnabled =>
        !string.IsNullOrEmpty(CaFile)
        && !string.IsNullOrEmpty(PrivateKeyFile)
        && !string.IsNullOrEmpty(PublicKeyFile)
        && IsStaticKeyInputCorrect();

    public ICommand CaFileDialogCommand { get; }

    public ICommand PrivateKeyFileDialogCommand { get; }

    public ICommand PublicKeyFileDialogCommand { get; }

    public ICommand TlsCryptFileDialogCommand { get; }

    public ICommand? NextCommand { get; }

    public ICommand? BackCommand { get; }
    #endregion

    #region Constructor
    /// <summary>
    /// Each file command runs one Open*FileDialog method and reports its exceptions through
    /// ExceptionCallback. Next receives this instance together with the callback, while Back is
    /// created with no arguments and therefore gets no error callback.
    /// </summary>
    public SslVpnCertificatesStepControlVm(
        GuidedStateContextWrapper stateContextWrapper,
        CreateCommand<Action<object?>> openFileDialogCommand,
        CreateCommand<SslVpnCertificatesStepControlVm> optionsStepNavigateCommand,
        CreateCommand remoteHostStepNavigateCommand)
    {
        _guidedPageState = stateContextWrapper.GuidedPageState;
        _guidedStepsControlState = stateContextWrapper.GuidedStepsControlState;
        _openModalNavigator = stateContextWrapper.OpenErrorModalNavigator;

        CaFileDialogCommand = openFileDialogCommand.Invoke(OpenCaFileDialog, ExceptionCallback);
        PrivateKeyFileDialogCommand = openFileDialogCommand.Invoke(OpenPrivateKeyFileDialog, ExceptionCallback);
        PublicKeyFileDialogCommand = openFileDialogCommand.Invoke(OpenPublicKeyFileDialog, ExceptionCallback);
        TlsCryptFileDialogCommand = openFileDialogCommand.Invoke(OpenTlsCryptFileDialog, ExceptionCallback);
        NextCommand = optionsStepNavigateCommand.Invoke(this, ExceptionCallback);
        BackCommand = remoteHostStepNavigateCommand.Invoke();
    }

    /// <summary>
    /// Off needs no key file; TLS-crypt and TLS-auth both need a non-empty TlsFile.
    /// </summary>
    private bool IsStaticKeyInputCorrect()
    {
        if (IsOff)
        {
            return true;
        }

        return !string.IsNullOrEmpty(TlsFile);
    }
    #endregion

    #region Callbacks
    /// <summary>
    /// Being async void, it returns to its caller at the first await, and the modal is opened only
    /// after SetErrorAsync completes. A GuidedStepException supplies the text from its error's
    /// GetErrorString, while any other exception supplies its Message.
    /// </summary>
    private async void ExceptionCallback(Exception ex)
    {
        if (ex is GuidedStepException gsex)
        {
            await _guidedPageState.SetErrorAsync(
                ErrorTypes.ERROR_FAILURE,
                gsex.Error.GetErrorString());
            _openModalNavigator.Navigate();
            return;
        }

        await _guidedPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
        _openModalNavigator.Navigate();
    }
    #endregion

    #region Command delegates
    /// <summary>
    /// Shows an open dialog owned by the main window, starting in FileDirectory. Cancelling changes
    /// nothing. On OK, the path goes through fileSetter, so the matching property setter stores it
    /// and raises notifications, and the file's folder becomes the next starting directory. The old
    /// directory is kept when GetDirectoryName yields null.
    /// </summary>
    private void OpenFileDialog(Action<string> fileSetter, string title, string filter)
    {
        OpenFileDialog fileDialog = new OpenFileDialog
        {
            Title = title,
            Filter = filter,
            InitialDirectory = FileDirectory,
        };

        if (fileDialog.ShowDialog(Application.Current.MainWindow) == true)
        {
            fileSetter.Invoke(fileDialog.FileName);
            FileDirectory = Path.GetDirectoryName(fileDialog.FileName) ?? FileDirectory;
        }
    }

    /// <summary>
    /// The CA and public key pickers share the certificate filter, and the private key and TLS
    /// pickers share the key filter; the command parameter is ignored.
    /// </summary>
    private void OpenCaFileDialog(object? parameter)
    {
        OpenFileDialog(fileName => CaFile = fileName, "Solvelia VPN Client", "Certificates (*.crt *.cert *.pem)|*.crt; *.cert; *.pem|All files (*.*)|*.*");
    }

    private void OpenPrivateKeyFileDialog(object? parameter)
    {
        OpenFileDialog(fileName => PrivateKeyFile = fileName, "Solvelia VPN Client", "Key files (*.key *.pem)|*.key; *.pem|All files (*.*)|*.*");
    }

    private void OpenPublicKeyFileDialog(object? parameter)
    {
        OpenFileDialog(fileName => PublicKeyFile = fileName, "Solvelia VPN Client", "Certificates (*.crt *.cert *.pem)|*.crt; *.cert; *.pem|All files (*.*)|*.*");
    }

    private void OpenTlsCryptFileDialog(object? parameter)
    {
        OpenFileDialog(fileName => TlsFile = fileName, "Solvelia VPN Client", "Key files (*.key *.pem)|*.key; *.pem|All files (*.*)|*.*");
    }
    #endregion

    #region Helper methods
    /// <summary>
    /// Choosing one key type changes the getters of all three Is* flags as well as the visibility
    /// and the Next state, so each of them is raised.
    /// </summary>
    private void OnKeySelectionChanged()
    {
        OnPropertyChanged("IsOff");
        OnPropertyChanged("IsTlsCrypt");
        OnPropertyChanged("IsTlsAuth");
        OnPropertyChanged("KeyTypeVisiblity");
        OnPropertyChanged("NextCommandIsEnabled");
    }
    #endregion

    #region Dispose
    public override void Dispose()
    {
        base.Dispose();
    }
    #endregion
}
