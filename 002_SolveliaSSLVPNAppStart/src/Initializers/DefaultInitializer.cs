/*
 * The normal startup path for the client. InitializeAsync starts the instance listener, creates
 * and opens the database, logs the start, starts both pipes and asks for the profile to be loaded.
 * The rest of startup runs in OnProfileLoaded when the ProfileLoaded event fires. That handler
 * passes the profile to the store, applies saved settings and then profile overrides, subscribes
 * to pushed profiles and unenrollment, loads the connections and shows the main window and tray
 * icon. Services needed from the beginning are resolved in the constructor. The pipes, connection
 * handler, window and tray are resolved later and can still be null when Dispose runs, which is
 * why Dispose checks them.
 */
namespace Solvelia.SSLVPN.AppStart.Initializers
{
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Hosting;
    using Microsoft.Extensions.Logging;
    using Solvelia.SSLVPN.AppStart.Utilities;
    using Solvelia.SSLVPN.Core;
    using Solvelia.SSLVPN.Core.Aggregates;
    using Solvelia.SSLVPN.Core.Stores;
    using Solvelia.SSLVPN.Core.Utilities;
    using Solvelia.SSLVPN.Enumerations;
    using Solvelia.SSLVPN.EventArguments;
    using Solvelia.SSLVPN.Gui.Extensions;
    using Solvelia.SSLVPN.Gui.Pages;
    using Solvelia.SSLVPN.Gui.Pages.TrayIcon;
    using Solvelia.SSLVPN.Gui.Stores;
    using Solvelia.SSLVPN.Logging.Loggers;
    using Solvelia.SSLVPN.Logging.Services;
    using Solvelia.SSLVPN.Models.Settings;
    using Solvelia.SSLVPN.Profiles;
    using Solvelia.SSLVPN.Utilities;
    using System;
    using System.Threading.Tasks;
    using System.Windows;

    internal class DefaultInitializer : InitializerBase, IInitializer
    {
        private readonly IClientLogger _logger;
        private readonly IWriteQueueService _writeQueueService;
        private readonly IDbDataService _dbDataService;
        private readonly IHost _host;

        private readonly IAppFunctionsHandler _appFunctionsHandler;
        private readonly IAppSettingsHandler _appSettingsHandler;
        private readonly ApplicationStore _applicationStore;
        private readonly IConnectionStore _connectionsStore;

        /// <summary>
        /// Resolved only when the pipes start, so these stay null if InitializeAsync fails before
        /// that point.
        /// </summary>
        private IProtectionPipeHandler _syncClientPipe;
        private IAsyncPipeHandler _asyncPipeClient;
        /// <summary>
        /// Set by InitializeConnectionsAsync. Dispose disconnects all connections only if that step
        /// ran.
        /// </summary>
        private IConnectionHandler _connectionHandler;

        /// <summary>
        /// Both are set in StartMainWindow, which runs only after the profile has loaded.
        /// </summary>
        private TrayIconService _trayIconService;
        private MainWindow _mainWindow;

        /// <summary>
        /// GetRequiredService throws if a service is not registered, so a missing registration
        /// fails construction instead of failing later.
        /// </summary>
        public DefaultInitializer(IHost host)
        {
            _host = host;

            _logger = _host.Services.GetRequiredService<IClientLogger>();
            _dbDataService = _host.Services.GetRequiredService<IDbDataService>();

            _appFunctionsHandler = _host.Services.GetRequiredService<IAppFunctionsHandler>();
            _appSettingsHandler = _host.Services.GetRequiredService<IAppSettingsHandler>();

            _connectionsStore = _host.Services.GetRequiredService<IConnectionStore>();
            _writeQueueService = _host.Services.GetRequiredService<IWriteQueueService>();
            _applicationStore = _host.Services.GetRequiredService<ApplicationStore>();
        }

        private async Task InitializeSavedSettingsAsync()
        {
            // The handler is attached before Initialize, so a SystemSettingsChanged raised during
            // Initialize still reaches the store.
            try
            {
                // REGISTER EVENT
                _appSettingsHandler.SystemSettingsChanged += OnSystemSettingsChanged;

                // INITIALIZE SETTINGS
                _appSettingsHandler.Initialize();

                // INITIALIZE APPLICATION STORE
                await _applicationStore.InitializeSettingsAsync(_appSettingsHandler.Settings);

                await _logger.LogInfo(@$"Successfully intialized settings");
            }
            catch (Exception ex)
            {
                // Failures are logged as warnings and swallowed, so startup goes on with whatever
                // settings the store already holds.
                await _logger.LogWarning($"Failed initialize settings, exception: '{ex.Message}'");
                return;
            }
        }

        private async Task OverrideSettingsIfProfileExistsAsync()
        {
            // Without a profile, the saved settings stand unchanged.
            if (_appFunctionsHandler.Profile == null)
            {
                return;
            }

            try
            {
                // INITIALIZE NEW SETTINGS
                AppSettings updatedSettings = _appFunctionsHandler.Profile.UpdateAppSettings(_appSettingsHandler.Settings);
                // The store receives the merged settings before they are saved through the
                // settings handler.
                await _applicationStore.InitializeSettingsAsync(updatedSettings);

                // UPDATE SETTINGS
                await _appSettingsHandler.SetAppSettingsAsync(updatedSettings);

                await _logger.LogInfo($"Successfully initialized profile");
            }
            catch (Exception ex)
            {
                await _logger.LogWarning($"Failed initialize profile, exception: '{ex.Message}'");
                return;
            }
        }

        /// <summary>
        /// Saved settings are applied first and the profile overrides second, so profile values win
        /// wherever both set a value.
        /// </summary>
        private async Task InitializeSettingsAsync()
        {
            await InitializeSavedSettingsAsync();
            await OverrideSettingsIfProfileExistsAsync();
        }

        /// <summary>
        /// The handler removes itself, so the store receives system settings only once.
        /// </summary>
        private async void OnSystemSettingsChanged()
        {
            // ONLY 1 TIME CHECK
            _appSettingsHandler.SystemSettingsChanged -= OnSystemSettingsChanged;

            // INITIALIZE APPLICATION STORE WITH SYSTEM SETTINGS
            await _applicationStore.SetSystemSettings(_appSettingsHandler?.SystemSettings);
        }

        private async Task InitializeConnectionsAsync()
        {
            try
            {
                // INITIALIZE CONNECTIONS
                _connectionHandler = _host.Services.GetRequiredService<IConnectionHandler>();
                var connections = await _connectionHandler.InitializeConnectionsAsync();

                // INITIALIZE CONNECTIONS STORE
                await _connectionsStore.IntializeConnectionsAsync(connections);

                await _logger.LogInfo($"Successfully initialized connections");
            }
            catch (Exception ex)
            {
                await _logger.LogWarning($"Failed initialize connections, exception: '{ex.Message}'");
                return;
            }
        }

        /// <summary>
        /// Raised by the async pipe handler. The finally block clears the selection and the
        /// Initialized flag even if cleaning up the system connections throws.
        /// </summary>
        private void OnDisconnectedEvent(object sender, EventArgs e)
        {
            try
            {
                _connectionsStore.DisposeSystemConnections();
            }
            catch (Exception ex)
            {
                ((ILogger)_logger).LogWarning(13003, "Failed clean system connections, exception: '{ex}'", ex.Message);
            }
            finally
            {
                _connectionsStore.SelectedConnection = null;
                _connectionsStore.Initialized = false;
            }
        }

        private void StartProtectionPipe()
        {
            // INIT & START SOCKETPIPE
            _syncClientPipe = _host.Services.GetRequiredService<IProtectionPipeHandler>();
            _syncClientPipe.Start(true);
        }

        private void StartAsyncPipe()
        {
            _asyncPipeClient = _host.Services.GetRequiredService<IAsyncPipeHandler>();
            // The disconnect handler is attached before Start, so a disconnect during startup is
            // also handled.
            _asyncPipeClient.DisconnectedEvent += OnDisconnectedEvent;
            _asyncPipeClient.Start(true);
        }

        /// <summary>
        /// Runs synchronously despite its Task return type. The protection pipe always starts
        /// before the async pipe.
        /// </summary>
        private Task StartPipes()
        {
            StartProtectionPipe();
            StartAsyncPipe();
            return Task.CompletedTask;
        }

        private ValueTask StartMainWindow()
        {
            _mainWindow = _host.Services.GetRequiredService<MainWindow>();
            // A null store counts as not minimized. A hidden window can still be brought up
            // through ShowMainWindow, which the instance listener calls.
            if (_applicationStore?.Settings.MinimizedStartup ?? false)
            {
                _mainWindow.Hide();
            }
            else
            {
                _mainWindow.Show();
            }

            _trayIconService = _host.Services.GetRequiredService<TrayIconService>();
            _trayIconService?.ShowTrayIcon();

            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// This is the continuation of InitializeAsync, and it runs once because the handler
        /// detaches itself first.
        /// </summary>
        private async void OnProfileLoaded()
        {
            // ONLY 1 TIME
            _appFunctionsHandler.ProfileLoaded -= OnProfileLoaded;

            // INITIALIZE PROFILE TO APPSTORE
            await _applicationStore.InitializeProfileAsync(_appFunctionsHandler.Profile);

            // INITIALIZE SETTINGS
            await InitializeSettingsAsync();

            // APPLY PROFILES THE CLOUD PUSHES FROM NOW ON
            _appFunctionsHandler.ProfileChanged += OnProfileChanged;
            // These subscriptions are added only after the settings are initialized, so pushed
            // profiles and unenrollments apply on top of settings that are ready.
            _appFunctionsHandler.UnenrollmentApplied += OnUnenrollmentApplied;

            // INITIALIZE CONNECTIONS
            await InitializeConnectionsAsync();

            // CLOSE INITIALIZER WINDOW & SHOW MAIN-WINDOW
            await StartMainWindow();
        }

        /// <summary>
        /// A profile the cloud pushes is saved into the settings, which answers the service, and
        /// handed to the store, which applies its settings and locks to the pages.
        /// </summary>
        private async void OnProfileChanged()
        {
            await _appSettingsHandler.SetProfile(_appFunctionsHandler.Profile);
            await _applicationStore.SetProfile(_appFunctionsHandler.Profile);
        }

        /// <summary>
        /// After an unenrollment the store drops the profile and shows the new cloud status.
        /// </summary>
        private async void OnUnenrollmentApplied(CloudConnectionArgs args)
        {
            // A null profile clears it from the store before the new cloud status is shown.
            await _applicationStore.SetProfile(null);
            await _applicationStore.SetCloudStatus(args);
        }

        private static void ShowErrorMessageBox()
        {
            MessageBox.Show(ApplicationResourceExtension.GetErrorString(ErrorCode.STARTED_ADMIN_USER_NOT_ADMIN)
                , "Solvelia VPN Client", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
        }

        private void RunInstanceLinstener()
        {
            // Runs without being awaited on a pool thread. The UI dispatcher is passed along with
            // the show-window and error callbacks.
            _ = Task.Run(() =>
            {
                SingleInstance.Listen(Application.Current.Dispatcher, _applicationStore.ShowMainWindow, ShowErrorMessageBox);
            });
        }


        /// <inheritdoc/>
        public async Task InitializeAsync()
        {
            // START PIPE INSTANCE LISTENER
            RunInstanceLinstener();

            // CREATE & OPEN CONNECTION
            await _dbDataService.CreateDatabaseAsync();
            // The database is created and opened before any other startup step.
            await _dbDataService.OpenConnectionAsync();

            // WRITE STARTUP-LOG MESSAGE
            await _logger.LogInfo($@"Starting Solvelia VPN Client v{GetProductVerion()} on '{SystemInformationUtility.GetMachineName()}'");

            // INITIALIZE & START SOCKETPIPE & PROTECTION-PIPE
            await StartPipes();

            // LOAD PROFILE
            _appFunctionsHandler.ProfileLoaded += OnProfileLoaded;
            // ProfileLoaded is attached before loading starts, so an early raise is not missed.
            // InitializeAsync can return before the window appears.
            await _appFunctionsHandler.LoadProfileAsync();
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // CLOSE DATABASE CONNECTION
            Task.Run(() => _dbDataService.CloseConnectionAsync()).GetAwaiter().GetResult();

            // DISPOSE QUEUE SERVICE
            _writeQueueService.Dispose();

            // DISPOSE TRAY ICON
            _trayIconService?.DisposeTrayIcon();

            // DISCONNECT FROM ALL CONNECTIONS
            if (_connectionHandler != null)
            {
                // This blocks on a pool thread the same way the host is stopped in OnExit. It runs
                // only if connections were initialized.
                Task.Run(() => _connectionHandler.DisconnectFromAllAsync()).GetAwaiter().GetResult();
            }

            // DISPOSE MAINWINDOW MODEL
            if (_mainWindow?.DataContext is MainWindowVm mainWindowVm)
            {
                // The view model is disposed before its window closes, and the pipes are stopped
                // last.
                mainWindowVm.Dispose();
            }

            // CLOSE MAINWINDOW
            _mainWindow?.Close();

            // DISPOSE ASYNCPIPE SERVER REGISTER
            _asyncPipeClient?.Stop();

            // DISPOSE SOCKET SERVER && REGISTER
            _syncClientPipe?.Stop();
        }
    }
}
