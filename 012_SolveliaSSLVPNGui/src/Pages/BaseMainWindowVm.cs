/*
 * Base view model for the main window that connects the connection store, the settings handler and
 * the application store to navigation. RegisterBaseEvents subscribes handlers for loaded, added
 * and changed connections, OTP and authentication failures, settings changes and shutdown
 * blocking, and UnregisterBaseEvents removes the same set. When connections finish loading, the
 * connect-on-startup pass runs, and then the store is marked initialized so that later added
 * connections are handled one at a time. Derived classes supply Initialize and StartNotCentered
 * and call Navigate to open either the collapsed or the expanded layout.
 */
using Microsoft.Win32;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Extensions;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Delegates;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Enumerations.Connection;
using Solvelia.SSLVPN.Gui.Commands.Closing;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MainWindowContextWrappers;
using Solvelia.SSLVPN.Gui.Layouts;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Models.Settings;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace Solvelia.SSLVPN.Gui.Pages
{
  public abstract class BaseMainWindowVm : VmBase
  {
    // services
    protected readonly IClientLogger _clientLogger;
    protected readonly IConnectionHandler _connectionHandler;
    protected readonly IAppSettingsHandler _appSettingsHandler;
    protected readonly IConnectionStore _connectionsStore;

    protected readonly NavigatorState _navigatorState;
    protected readonly ApplicationStore _applicationStore;

    protected readonly INavigator _collapsedNavigator;
    protected readonly INavigator _mainLayoutNavigator;
    protected readonly INavigator _migrantionlayoutNavigator;

    protected readonly INavigator _timedErroModalNavigator;
    protected readonly INavigator _blockShutdownModalNavigator;
    protected readonly INavigator _informationModalNavigator;
    protected readonly INavigator _minToMaxSizeNavigator;
    protected readonly INavigator _blockedResetOnAuthFailNavigator;
    /// <summary>
    /// The PIN and credential navigators receive the connection being handled as their navigation
    /// parameter.
    /// </summary>
    protected readonly IParameterNavigator<ConnectionObject> _pinModalNavigator;
    protected readonly IParameterNavigator<ConnectionObject> _pinCreateModalNavigator;
    private readonly IParameterNavigator<ConnectionObject> _undefinedCredentialsNavigator;
    private readonly HomePageState _homePageState;
    /// <summary>
    /// These factories build a modal view model for one connection, and the result is queued on the
    /// home page state instead of being navigated to directly.
    /// </summary>
    private readonly Func<ConnectionObject, VmBase> _otpModalControlVmFactory;
    private readonly Func<ConnectionObject, VmBase> _resetLoginDataNavigatorVmFactory;

    public abstract bool StartNotCentered { get; }

    protected abstract void Initialize();

    /// <summary>
    /// Read on every access, so it reflects whatever settings object the handler holds at that
    /// moment.
    /// </summary>
    public AppSettings Settings => _appSettingsHandler.Settings;
    public double ApplicationWidth => _applicationStore.ApplicationWidth;
    public bool StartMinimalGui => Settings.StartMinimalGui;
    public string VersionString => FileExtension.GetProductVerion();

    public VmBase? CurrentVm => _navigatorState.CurrentVm;
    public VmBase? CurrentModalVm => _navigatorState.CurrentModal;
    /// <summary>
    /// Change notifications for IsModalOpen and CurrentModalVm come from OnCurrentModalChanged, not
    /// from these getters.
    /// </summary>
    public bool IsModalOpen => _navigatorState.CurrentModal != null;
    public ICommand? DebugCloseCommand { get; set; }
    public Visibility VisibilityPrivacyLink { get => _visibilityPrivacyLink; set { _visibilityPrivacyLink = value; OnPropertyChanged(); } }
    public Visibility _visibilityPrivacyLink = Visibility.Collapsed;

    public BaseMainWindowVm(BaseMainWindowContextWrapper baseMainWindowContextWrapper)
    {
      _clientLogger = baseMainWindowContextWrapper.ClientLogger;
      _connectionHandler = baseMainWindowContextWrapper.BaseMainWindowHandlerContextWrapper.ConnectionHandler;
      _appSettingsHandler = baseMainWindowContextWrapper.BaseMainWindowHandlerContextWrapper.AppSettingsHandler;
      _connectionsStore = baseMainWindowContextWrapper.MainWindowStoreContextWrapper.ConnectionStore;
      _navigatorState = baseMainWindowContextWrapper.MainWindowStateContextWrapper.NavigatorState;
      _applicationStore = baseMainWindowContextWrapper.MainWindowStoreContextWrapper.ApplicationStore;
      _mainLayoutNavigator = baseMainWindowContextWrapper.MainWindowNavigationContextWrapper.MainLayoutNavigator;
      _migrantionlayoutNavigator = baseMainWindowContextWrapper.MainWindowNavigationContextWrapper.MigrationNavigator;
      _timedErroModalNavigator = baseMainWindowContextWrapper.MainWindowNavigationContextWrapper.TimedErrorModalNavigator;
      _collapsedNavigator = baseMainWindowContextWrapper.MainWindowNavigationContextWrapper.CollapsedNavigator;
      _blockShutdownModalNavigator = baseMainWindowContextWrapper.MainWindowNavigationContextWrapper.BlockShutDownModalNavigator;
      _informationModalNavigator = baseMainWindowContextWrapper.MainWindowNavigationContextWrapper.InformationModalNavigator;
      _minToMaxSizeNavigator = baseMainWindowContextWrapper.MainWindowNavigationContextWrapper.MinToMaxSizeNavigator;
      _pinModalNavigator = baseMainWindowContextWrapper.MainWindowNavigationContextWrapper.PinModalNavigator;
      _pinCreateModalNavigator = baseMainWindowContextWrapper.MainWindowNavigationContextWrapper.CreatePinModalNavigator;
      _homePageState = baseMainWindowContextWrapper.MainWindowStateContextWrapper.HomePageState;
      _otpModalControlVmFactory = baseMainWindowContextWrapper.MainWindowCreateNavigationContextWrapper.OtpModalControlVmFactory;
      _resetLoginDataNavigatorVmFactory = baseMainWindowContextWrapper.MainWindowCreateNavigationContextWrapper.ResetLoginDataNavigatorFactory;
      _blockedResetOnAuthFailNavigator = baseMainWindowContextWrapper.MainWindowNavigationContextWrapper.BlockResetOnAuthFailNavigator;
      _undefinedCredentialsNavigator = baseMainWindowContextWrapper.MainWindowNavigationContextWrapper.UndefinedCredentialsModalNavigator;
    }

    [Conditional("DEBUG")]
    private void CreateDebugCloseCommand()
    {
      DebugCloseCommand = new ShutdownCommand();
    }

    #region Events

    private void OnCurrentModalChanged()
    {
      OnPropertyChanged(nameof(IsModalOpen));
      OnPropertyChanged(nameof(CurrentModalVm));
    }

    private async Task OnConnectionsLoaded()
    {
      try
      {
        await InitializeConnectOnStartupAsync();
      }
      catch (Exception e)
      {
        await _clientLogger.LogError($"Failed initialize auto connect, exception: '{e.Message}'");
      }
      finally
      {
        _connectionsStore.Initialized = true;
      }
    }

    private Task OnConnectionChanged(ConnectionObject connectionObject)
    {
      if (ShouldHideApplication(connectionObject))
      {
        _applicationStore.HideApplication();
      }

      return Task.CompletedTask;
    }

    private bool ShouldHideApplication(ConnectionObject connectionObject)
    {
      if (!Settings.Minimize)
      {
        return false;
      }

      if (connectionObject.Connection.Status != ConnectionStatus.Connected)
      {
        return false;
      }

      if (!_applicationStore.WindowIsVisible)
      {
        return false;
      }

      return true;
    }

    private async Task OnConnectionAdded(ConnectionObject connectionObject)
    {
      if (!_connectionsStore.Initialized)
      {
        return;
      }

      await ConnectOnStartupSingleAsync(connectionObject);
    }

    private void OnApplicationWidthChanged()
    {
      OnPropertyChanged(nameof(ApplicationWidth));
    }

    private async void OnAppSettingsChanged()
    {
      await _applicationStore.SetSettingsAsync(_appSettingsHandler.Settings);
    }

    private async void OnSystemSettingsChanged()
    {
      await _applicationStore.SetSystemSettings(_appSettingsHandler.SystemSettings);
    }

    private void OnCurrentVmChanged()
    {
      OnPropertyChanged(nameof(CurrentVm));

      if (CurrentVm is MainLayoutVm)
      {
        var isHome = ((CurrentVm as MainLayoutVm)?.Content) is HomePageVm;
        VisibilityPrivacyLink = isHome == true ? Visibility.Visible : Visibility.Hidden; 
      }
    }

    private async void OnBlockShutdown()
    {
      // Always make sure the application is visible
      if (!_applicationStore.WindowIsVisible)
      {
        _applicationStore.ShowMainWindow();
      }

      await _applicationStore.SetCollapsedStateAsync(false);
      await _applicationStore.ExpandApplicationAsync();
      await _navigatorState.SetErrorAsync(ErrorTypes.ERROR_WARNING, ApplicationResourceExtension.GetErrorString(ErrorCode.BLOCK_SHUTDOWN));
      _blockShutdownModalNavigator.Navigate();
    }

    #endregion

    private async ValueTask<bool> ConnectOnStartupSingleAsync(ConnectionObject connectionObject)
    {
      if (connectionObject.Connection.ConnectOnStartup == false)
      {
        return false;
      }

      if (connectionObject.HasUndefinedCredentialState)
      {
        _undefinedCredentialsNavigator.Navigate(connectionObject);
        return false;
      }

      if (connectionObject.Connection.HasActiveStatus())
      {
        return false;
      }

      // Order matters: a WireGuard connection with ForcePin and no PIN gets the create-PIN modal,
      // one that already has a PIN gets the enter-PIN modal, and anything else connects directly.
      if (ShouldCreatePin(connectionObject))
      {
        _minToMaxSizeNavigator.Navigate();
        _pinCreateModalNavigator.Navigate(connectionObject);
        return true;
      }

      if (connectionObject.Connection.ImportType == ImportTypeEnum.Wireguard &&
          connectionObject.HasPin)
      {
        _minToMaxSizeNavigator.Navigate();
        _pinModalNavigator.Navigate(connectionObject);
        return true;
      }

      try
      {
        await _connectionHandler.AutoConnectToAsync(connectionObject.Connection);
      }
      catch (Exception e)
      {
        await _clientLogger.LogError($"Failed connect '{connectionObject.Connection.Name}, excpetion: '{e.Message}");
      }

      return false;
    }

    private bool ShouldCreatePin(ConnectionObject connectionObject)
    {
      if (connectionObject.Connection.ImportType != ImportTypeEnum.Wireguard)
      {
        return false;
      }

      if (!connectionObject.Connection.ForcePin)
      {
        return false;
      }

      if (connectionObject.HasPin)
      {
        return false;
      }

      return true;
    }

    private async Task ConnectOnStartupAsync(IEnumerable<ConnectionObject> connections)
    {
      var count = 0;
      foreach (var c in connections)
      {
        var shouldCeaseExecution = await ConnectOnStartupSingleAsync(c);
        if (shouldCeaseExecution)
        {
          break;
        }

        if (++count > 5)
        {
          break;
        }
      }
    }

    #region Navigator
    private async void OnChallengeFailed(ConnectionObject connectionObject)
    {
      if (connectionObject.Connection.IsSystemConnection && !IsAdmin)
      {
        return;
      }

      _minToMaxSizeNavigator.Navigate();

      // With password reset blocked, the user gets only an error and a blocking modal; otherwise a
      // reset-login-data view model is built for this connection and handed to EnqueueModal.
      if (_appSettingsHandler.Settings.BlockPasswordReset == true)
      {
        await _homePageState.SetErrorAsync(ErrorTypes.ERROR_UNKNOWN, ApplicationResourceExtension.GetGenericString("ConnectionAuthFailed", connectionObject.Connection.Name));
        _blockedResetOnAuthFailNavigator.Navigate();
      }
      else
      {
        var vm = _resetLoginDataNavigatorVmFactory.Invoke(connectionObject);
        _homePageState.EnqueueModal(vm);
      }
    }

    private void OnOTPChallenge(ConnectionObject connectionObject)
    {
      // Uses the same sizing step as the auth-failure path, then queues the OTP view model through
      // EnqueueModal instead of navigating to it.
      _minToMaxSizeNavigator.Navigate();
      var control = _otpModalControlVmFactory.Invoke(connectionObject);
      _homePageState.EnqueueModal(control);
    }
    #endregion

    #region Event register

    protected void RegisterBaseEvents()
    {
      _navigatorState.CurrentVmChanged += OnCurrentVmChanged;
      _navigatorState.CurrentModalChanged += OnCurrentModalChanged;
      _applicationStore.ApplicationWidthChanged += OnApplicationWidthChanged;
      _applicationStore.ShowBlockShutdownDialog += OnBlockShutdown;
      _appSettingsHandler.AppSettingsChanged += OnAppSettingsChanged;
      _appSettingsHandler.SystemSettingsChanged += OnSystemSettingsChanged;
      _connectionsStore.ConnectionAdded += OnConnectionAdded;
      _connectionsStore.ConnectionsLoaded += OnConnectionsLoaded;
      _connectionsStore.ConnectionChanged += OnConnectionChanged;
      _connectionsStore.OTPChallenge += OnOTPChallenge;
      _connectionsStore.ChallengeFailed += OnChallengeFailed;
    }

    protected void UnregisterBaseEvents()
    {
      _navigatorState.CurrentVmChanged -= OnCurrentVmChanged;
      _navigatorState.CurrentModalChanged -= OnCurrentModalChanged;
      _applicationStore.ApplicationWidthChanged -= OnApplicationWidthChanged;
      _applicationStore.ShowBlockShutdownDialog -= OnBlockShutdown;
      _appSettingsHandler.AppSettingsChanged -= OnAppSettingsChanged;
      _appSettingsHandler.SystemSettingsChanged -= OnSystemSettingsChanged;
      _connectionsStore.ConnectionAdded -= OnConnectionAdded;
      _connectionsStore.ConnectionsLoaded -= OnConnectionsLoaded;
      _connectionsStore.ConnectionChanged -= OnConnectionChanged;
      _connectionsStore.OTPChallenge -= OnOTPChallenge;
      _connectionsStore.ChallengeFailed -= OnChallengeFailed;
    }

    #endregion

    #region Helpers
    protected async void Navigate(bool startMinimal)
    {
      if (startMinimal)
      {
        await _applicationStore.SetCollapsedStateAsync(true);
        await _applicationStore.CollapseApplicationAsync();
        _collapsedNavigator.Navigate();
      }
      else
      {
        await _applicationStore.SetCollapsedStateAsync(false);
        await _applicationStore.ExpandApplicationAsync();
        _mainLayoutNavigator.Navigate();
      }
    }

    protected async Task InitializeConnectOnStartupAsync()
    {
      var connectOnStartupConnections = _connectionsStore.Connections.Where(connection => connection.Connection.ConnectOnStartup);
      if (connectOnStartupConnections.Any() == false)
      {
        return;
      }

      if (connectOnStartupConnections.Count() > 1 && Settings.AllowMultiConnections == true)
      {
        await ConnectOnStartupAsync(connectOnStartupConnections);
      }
      else
      {
        await ConnectOnStartupSingleAsync(connectOnStartupConnections.First());
      }
    }
    #endregion
  }
}
