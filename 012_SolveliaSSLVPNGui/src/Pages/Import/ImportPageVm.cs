/*
 * View model for the connection import page: the user picks an import type (SSL VPN, WireGuard or
 * a whole directory) and a file or folder, and every choice is written both to local fields and to
 * the shared ImportPageState that the import command reads. The import command and the file dialog
 * command are built by injected factory delegates, and both report failures through
 * ExceptionCallback. Success and error messages are written to the page state and then shown by
 * navigating the modal navigator. Events are subscribed in the constructor and removed in Dispose.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.Delegates;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.ImportPageContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Pages.Import;
internal class ImportPageVm:VmBaseWithConnections
{
    #region Values
    private bool _isSslVpn = true;
    private bool _isWgVpn;
    private bool _isDirectoryVpn;
    private bool _isSystem;
    private string _configurationPath = string.Empty;
    private string _configurationName = string.Empty;
    private readonly ApplicationStore _applicationStore;
    
    private readonly Core.Stores.IConnectionStore _connectionStore;

    private readonly ImportPageState _importPageState;

    private readonly INavigator _openModalNavigator;
    #endregion

    #region Properties

    public VmBase CurrentModalVm => _importPageState.CurrentModal;

    public bool IsModalOpen => _importPageState.CurrentModal != null;

    /// <summary>
    /// Setting a path also derives the name from the file name without extension. This goes through
    /// the ConfigurationName setter, which is also what refreshes IsImportEnabled.
    /// </summary>
    public string ConfigurationPath
    {
        get => _configurationPath;
        set
        {
            _configurationPath = value;
            _importPageState.ConfigurationImportPath = value;
            OnPropertyChanged(nameof(ConfigurationPath));
            ConfigurationName = _configurationPath.GetFileNameWithoutExtension();
        }
    }

    public bool IsSslVpn
    {
        get => _isSslVpn;
        set
        {
            _isSslVpn = value;
            // The three type flags act as a radio group only when one is set to true. Setting a
            // flag to false clears none of the others and selects none of them.
            if (value)
            {
                _isWgVpn = false;
                _isDirectoryVpn = false;
                _importPageState.IsDirectoryImport = false;
            }

            // Clearing IsSslVpn switches the import type to WireGuard, even when directory mode is
            // the one being chosen.
            _importPageState.ConfigurationImportType = value ? ImportTypeEnum.Ovpn : ImportTypeEnum.Wireguard;
            OnPropertyChanged(nameof(IsSslVpn));
            OnPropertyChanged(nameof(IsWgVpn));
            OnPropertyChanged(nameof(IsDirectoryVpn));
            CleanPathAndNameOnTypeSwitch();
        }
    }

    public bool IsWgVpn
    {
        get => _isWgVpn;
        set
        {
            _isWgVpn = value;
            if (value)
            {
                _isSslVpn = false;
                _isDirectoryVpn = false;
                _importPageState.IsDirectoryImport = false;
            }

            // Mirrors IsSslVpn: clearing WireGuard makes the import type Ovpn.
            _importPageState.ConfigurationImportType = value ? ImportTypeEnum.Wireguard : ImportTypeEnum.Ovpn;
            OnPropertyChanged(nameof(IsSslVpn));
            OnPropertyChanged(nameof(IsWgVpn));
            OnPropertyChanged(nameof(IsDirectoryVpn));
            CleanPathAndNameOnTypeSwitch();
        }
    }

    public bool IsDirectoryVpn
    {
        get => _isDirectoryVpn;
        set
        {
            _isDirectoryVpn = value;
            // Directory mode leaves ConfigurationImportType as it was. IsDirectoryImport is reset
            // only when one of the other two flags is set to true.
            if (value)
            {
                _isSslVpn = false;
                _isWgVpn = false;
                _importPageState.IsDirectoryImport = true;
            }
            OnPropertyChanged(nameof(IsSslVpn));
            OnPropertyChanged(nameof(IsWgVpn));
            OnPropertyChanged(nameof(IsDirectoryVpn));
            // A path chosen for one type is never kept after a switch, so a file and a folder
            // cannot get mixed up.
            CleanPathAndNameOnTypeSwitch();
        }
    }

    public string ConfigurationName
    {
        get => _configurationName;
        set
        {
            _configurationName = value;
            _importPageState.ConfigurationName = value;
            OnPropertyChanged(nameof(ConfigurationName));
            OnPropertyChanged(nameof(IsImportEnabled));
        }
    }

    public bool IsSystem
    {
        get => _isSystem;
        set
        {
            _isSystem = value;
            _importPageState.ConfigurationIsSystem = value;
            OnPropertyChanged(nameof(IsSystem));
        }
    }

    /// <summary>
    /// IsImportEnabled requires both a path and a name. For example, a user may pick a file and
    /// then erase the name, which disables import.
    /// </summary>
    public bool IsImportEnabled => !string.IsNullOrEmpty(_configurationName) && !string.IsNullOrEmpty(_configurationPath);

    /// <summary>
    /// A null Restrictions object means there are no limits, so every type is allowed.
    /// </summary>
    public bool SslVpnIsEnabled => _applicationStore.Restrictions is null || _applicationStore.Restrictions.ConnectionsImportSSLVPNAllowed;
    public bool WgIsEnabled => _applicationStore.Restrictions is null || _applicationStore.Restrictions.ConnectionsImportWireGuardAllowed;
    public bool IsConnetionTypeVisible => IsAdmin && !_applicationStore.IsPortable;
    /// <summary>
    /// Directory import can mix both kinds of file, so it is enabled only when both SSL VPN and
    /// WireGuard imports are allowed.
    /// </summary>
    public bool DirectoryIsEnabled => _applicationStore.Restrictions is null || (_applicationStore.Restrictions.ConnectionsImportSSLVPNAllowed && _applicationStore.Restrictions.ConnectionsImportWireGuardAllowed);

    public ICommand ImportCommand { get; }
    public ICommand FileDialogCommand { get; }

    #endregion

    public ImportPageVm(ImportServiceContextWrapper importServiceContextWrapper, INavigator openModalNavigator, Delegates.CreateCommand<ImportPageState> importCommand, Delegates.CreateCommand<Action<object>> openFileDialogCommand)
        :base(importServiceContextWrapper.ConnectionStore)
    {
        _applicationStore = importServiceContextWrapper.ApplicationStore;
        _connectionStore = importServiceContextWrapper.ConnectionStore;
        _importPageState = importServiceContextWrapper.ImportPageState;
        _openModalNavigator = openModalNavigator;
        // Both commands get ExceptionCallback, so a failure in either one ends up in the same
        // error modal.
        ImportCommand = importCommand(_importPageState, ExceptionCallback);
        FileDialogCommand = openFileDialogCommand(OpenFileDialog, ExceptionCallback);
        RegisterEvents();
    }

    private void RegisterEvents()
    {
        _importPageState.CurrentModalChanged += OnCurrentModalChanged;
        _connectionStore.ConnectionAdded += OnConnectionAdded;
    }

    private void UnregisterEvents()
    {
        _importPageState.CurrentModalChanged -= OnCurrentModalChanged;
        _connectionStore.ConnectionAdded -= OnConnectionAdded;
    }

    /// <summary>
    /// This is async void because commands call it as a plain callback. The error is written to the
    /// state before Navigate runs, so the modal opens with the message already set.
    /// </summary>
    private async void ExceptionCallback(Exception ex)
    {
        if (ex is InvalidConnectionObjectException invalidConnectionObjectException)
        {
            // Validation errors carry their own error code, which is formatted with the
            // configuration name. Any other exception becomes INTERNAL_ERROR, formatted with its
            // message.
            await _importPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, invalidConnectionObjectException.ErrorCode.GetErrorString(_importPageState.ConfigurationName));
            _openModalNavigator.Navigate();
            return;
        }
        await _importPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ErrorCode.INTERNAL_ERROR.GetErrorString(ex.Message));
        _openModalNavigator.Navigate();
    }

    private async Task OnConnectionAdded(ConnectionObject connectionObject)
    {
        // A directory import adds many connections, so the success modal is skipped here rather
        // than opened once for each added connection.
        if (_importPageState.IsDirectoryImport)
        {
            return;
        }

        _importPageState.ErrorType = ErrorTypes.ERROR_SUCCESS;
        await _importPageState.SetErrorAsync(ErrorTypes.ERROR_SUCCESS, ErrorCode.CONNHANDLER_IMPORT_SUCCESS.GetErrorString(connectionObject.Connection.Name));
        _openModalNavigator.Navigate();
    }

    /// <summary>
    /// The modal lives in the shared state, so this forwards its change notifications to the
    /// bindings.
    /// </summary>
    private void OnCurrentModalChanged()
    {
        OnPropertyChanged(nameof(CurrentModalVm));
        OnPropertyChanged(nameof(IsModalOpen));
    }

    private void OpenFileDialog(object parameter)
    {
        // Directory mode picks a folder, and its full path is stored as ConfigurationPath.
        if (IsDirectoryVpn)
        {
            OpenFolderDialog dialogFolderSelector = new()
            {
                Title = "Multi Import",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
            };
            // ShowDialog returns a nullable bool. Only true counts as a selection, so both false
            // and null leave the path unchanged.
            if (dialogFolderSelector.ShowDialog(Application.Current.MainWindow) == true)
            {
                ConfigurationPath = dialogFolderSelector.FolderName;
            }
            return;
        }

        // The filter follows the current import type. Any other type falls back to showing all
        // files.
        string filter = _importPageState.ConfigurationImportType switch
        {
            ImportTypeEnum.Ovpn => "OpenVPN Config (*.ovpn) |*.ovpn; |All files (*.*)|*.*",
            ImportTypeEnum.Wireguard => "Wireguard Config (*.conf *.ini *cfg) |*.conf; *.ini; *cfg |All files (*.*)|*.*",
            _ => "All Files (*.*)|*.*",
        };

        OpenFileDialog dialogFileSelector = new()
        {
            Title = "Solvelia VPN Client",
            Filter = filter,
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
        };

        if (dialogFileSelector.ShowDialog(Application.Current.MainWindow) == true)
        {
            ConfigurationPath = dialogFileSelector.FileName;
        }
    }

    private void CleanPathAndNameOnTypeSwitch()
    {
        // Clearing the path already sets the name from an empty path. The name is then cleared
        // explicitly as well.
        ConfigurationPath = string.Empty;
        ConfigurationName = string.Empty;
        OnPropertyChanged(nameof(ConfigurationPath));
        OnPropertyChanged(nameof(ConfigurationName));
    }

    /// <summary>
    /// Handlers are removed first so that no events reach a view model that is being torn down. The
    /// open modal view model is then disposed and closed before the shared state itself is
    /// disposed.
    /// </summary>
    public override void Dispose()
    {
        UnregisterEvents();
        CurrentModalVm?.Dispose();
        _importPageState.CloseModal();
        _importPageState.Dispose();
        base.Dispose();
    }
}
