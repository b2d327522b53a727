/*
 * Drives the VPN service's lifetime as a hosted background service. StartAsync sets up registry
 * access rules and keys, removes leftover NRPT rules, and creates and opens the database. It then
 * loads settings, connections and update data into the stores, starts three pipe listeners in the
 * background and initializes system information before base.StartAsync launches ExecuteAsync.
 * ExecuteAsync initializes the update handler, then the connector and cloud connector services.
 * StopAsync detaches the event handlers, stops the pipes, closes the database, stops the services,
 * disposes the handlers and removes NRPT rules again. In between, user-session events record the
 * active user or close client connections, and store requests trim old log rows.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using Solvelia.SSLVPN.Logging.Services;
using Solvelia.SSLVPN.Profiles.Enumerations;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Worker.BackgroundServices;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Local;
using Solvelia.SSLVPN.Worker.Stores;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Logging.Loggers;

namespace Solvelia.SSLVPN.Worker;

[System.Runtime.Versioning.SupportedOSPlatform("Windows")]
internal class Worker : BackgroundService
{
    private readonly IDbDataService _dbDataService;
    private readonly Microsoft.Extensions.Logging.ILogger _eventlogger;
    private readonly IServiceLogger _logger;
    private readonly IServiceRegistryProvider _serviceRegistryProvider;
    private readonly ServiceStore _serviceStore;
    private readonly ConnectionStore _connectionStore;
    private readonly ProtectionPipeHandler _protectionPipeHandler;
    private readonly AsyncPipeHandler _asyncPipeHandler;
    private readonly ClientHandler _clientHandler;
    private readonly UserLocator _userLocator;
    private readonly UpdateHandler _updateHandler;
    private readonly ConnectionHandler _connectionHandler;
    private readonly CloudHandler _cloudHandler;
    private readonly ConnectorService _connectorService;
    private readonly CloudConnectorService _cloudConnectorService;
    private readonly EnrollmentPipeHandler _enrollmentPipeHandler;
    private readonly SystemInformationProvider _systemInformationProvider;
    private readonly NrptRuleHandler _nrptRuleHandler;

    public Worker(IDbDataService dbDataService, ILoggerFactory loggerFactory,
        IServiceLogger logger, IServiceRegistryProvider serviceRegistryProvider,
        ServiceStore serviceStore, ConnectionStore connectionStore,
        ProtectionPipeHandler protectionPipeHandler, AsyncPipeHandler asyncPipeHandler,
        ClientHandler clientHandler, UserLocator userLocator,
        UpdateHandler updateHandler, ConnectionHandler connectionHandler,
        CloudHandler cloudHandler, ConnectorService connectorService,
        CloudConnectorService cloudConnectorService, EnrollmentPipeHandler enrollmentPipeHandler,
        SystemInformationProvider systemInformationProvider, NrptRuleHandler nrptRuleHandler)
    {
        _dbDataService = dbDataService;
        _eventlogger = loggerFactory.CreateLogger("[Service]");
        _logger = logger;
        _serviceStore = serviceStore;
        _connectionStore = connectionStore;
        _protectionPipeHandler = protectionPipeHandler;
        _asyncPipeHandler = asyncPipeHandler;
        _clientHandler = clientHandler;
        _userLocator = userLocator;
        _serviceRegistryProvider = serviceRegistryProvider;
        _updateHandler = updateHandler;
        _connectionHandler = connectionHandler;
        _cloudHandler = cloudHandler;
        _connectorService = connectorService;
        _cloudConnectorService = cloudConnectorService;
        _systemInformationProvider = systemInformationProvider;
        _enrollmentPipeHandler = enrollmentPipeHandler;
        _nrptRuleHandler = nrptRuleHandler;

        // Handlers are attached here, before StartAsync runs, and detached first thing in
        // StopAsync.
        RegisterEvents();
    }

    /// <summary>
    /// Calls to this method are compiled away unless BUILD_TEST_DATA is defined where they are
    /// made.
    /// </summary>
    [Conditional("BUILD_TEST_DATA")]
    private async void CreateTestData()
    {
        await _serviceRegistryProvider.CreateProtectedTestData(null);
    }

    private void RegisterEvents()
    {
        _userLocator.ActiveUserConnectedEvent += OnActiveUserConnected;
        _userLocator.ActiveUserChangedEvent += OnActiveUserChanged;
        _serviceStore.LogDelete += OnLogDelete;
    }

    private void UnregisterEvents()
    {
        _userLocator.ActiveUserConnectedEvent -= OnActiveUserConnected;
        _userLocator.ActiveUserChangedEvent -= OnActiveUserChanged;
        _serviceStore.LogDelete -= OnLogDelete;
    }

    /// <summary>
    /// The store asks for the oldest rows to go once the log reaches its row limit.
    /// </summary>
    private async void OnLogDelete(int rows)
    {
        // As an async void handler, the store's LogDelete raise returns before the deletion
        // finishes.
        await _dbDataService.DeleteOldestAsync(rows);
    }

    private void OnActiveUserConnected(string userName)
    {
        // Only records the user; closing connections happens on a user change, not on a connect.
        _serviceStore.SetActiveUser(userName);
    }

    /// <summary>
    /// async void: exceptions from logging or closing connections are caught here, since no caller observes them.
    /// </summary>
    private async void OnActiveUserChanged(string userName)
    {
        try
        {
            await _logger.LogInfo($"User changed, current user: '{userName}'");
            // The log entry is written first, so if logging throws, client connections stay open
            // and only the event-log warning appears.
            await _connectorService.CloseAllClientConnections();
        }
        catch (Exception ex)
        {
            _eventlogger.LogWarning("Exception occured while handling active user change, exception: '{ex}'", ex.Message);
        }
    }

    private void RegisterStartup()
    {
        // Only SettingsType.Aktivated passes a path; otherwise null is passed along with false.
        var startup = _serviceRegistryProvider.ReadProfile().Settings.Startup == SettingsType.Aktivated;
        string? installPath = null;
        if (startup)
        {
            // Resolved against the Program Files folder as seen by this process.
            installPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Solvelia VPN Client", "Solvelia VPN Client.exe");
        }
        
        _serviceRegistryProvider.RegisterStartup(startup, installPath);
    }
    
    /// <summary>
    /// Failures are only logged, so a profile that cannot be read or registered does not stop
    /// service start.
    /// </summary>
    private async ValueTask MigrateClientStartupAsync()
    {
        try
        {
            RegisterStartup();
        }
        catch (Exception ex)
        {
            await _logger.LogWarning($"Failed migrate profile client startup, exception: '{ex.Message}'");
        }
    }

    private void StartPipeTasks()
    {
        // The tasks are neither awaited nor stored: StartAsync continues while the pipes listen,
        // faults inside them are not seen here, and StopAsync ends them through the handlers' stop
        // methods.
        Task.Run(() => { _protectionPipeHandler.StartPipe(); });
        Task.Run(async () => { await _asyncPipeHandler.StartPipeAsync(); });
        Task.Run(async () => { await _enrollmentPipeHandler.StartPipeAsync(); });
    }

    private async ValueTask LogStartupInformationAsync()
    {
        try
        {
            var processId = Environment.ProcessId;
            var osInfo = Environment.OSVersion;
            var architecture = RuntimeInformation.ProcessArchitecture;
            var framework = RuntimeInformation.FrameworkDescription;

            await _logger.LogInfo(
                $"Service started, PID: '{processId}', " +
                $"OS: '{osInfo}', " +
                $"Architecture: '{architecture}', " +
                $"Framework: '{framework}'");
        }
        catch (Exception ex)
        {
            await _logger.LogWarning($"Failed log startup information, exception: '{ex.Message}'");
        }
    }

    public override async Task StartAsync(CancellationToken cancellationToken)
    {
        _eventlogger.LogInformation(13001, "{basePath}", Environment.CurrentDirectory);
        
        // Access rules and registry keys are set up before any settings, profile or update data
        // are read below.
        _serviceRegistryProvider.InitAccessRules(null);
        _serviceRegistryProvider.InitRegistryKeys(null);

        // Rules left from an earlier run are removed before connections initialize; StopAsync
        // repeats this after everything is disposed.
        _nrptRuleHandler.CleanUpCreatedNrptRules();
        
        // The database is created and opened before the startup log entry and the log count read
        // that follow.
        await _dbDataService.CreateDatabaseAsync();
        await _dbDataService.OpenConnectionAsync();

        await LogStartupInformationAsync();
        await ReadServiceLogCount();

        await MigrateClientStartupAsync();

        var settings = _serviceRegistryProvider.GetSettings(null);
        // Settings reach the store before InitializeConnectionsAsync runs on the next step.
        _serviceStore.InitializeSettings(settings.ToSystemSettings());

        await _connectionHandler.InitializeConnectionsAsync();

        var lastUpdate = _serviceRegistryProvider.ReadLastUpdate();
        _serviceStore.SetUpdateData(lastUpdate);
        _serviceStore.SystemInformation.SetServiceUptimeStart();
        _cloudHandler.Initialize();

        // Pipes start only after the stores, connections and cloud handler are initialized.
        StartPipeTasks();

        await _systemInformationProvider.InitializeAsync();
        // BackgroundService starts ExecuteAsync here and returns once it reaches its first
        // incomplete await.
        await base.StartAsync(cancellationToken);
    }

    private async Task ReadServiceLogCount()
    {
        _serviceStore.UpdateServiceLogCount(await _logger.GetLogEntryCountAsync());
    }

    protected override async Task ExecuteAsync(CancellationToken cancellationToken)
    {
        // One try covers all three steps: if the update handler throws, neither connector service
        // starts, and the exception is only logged under event id 13002 while the host keeps
        // running.
        try
        {
            await _updateHandler.InitializeAsync();
            await _connectorService.StartAsync(cancellationToken);
            await _cloudConnectorService.StartAsync(cancellationToken);
        }
        catch (Exception ex)
        {
            _eventlogger.LogWarning(13002, "Exception occured while executing service, exception: '{ex}'", ex.Message);
        }
    }

    public override async Task StopAsync(CancellationToken cancellationToken)
    {
        // Detaching first means a user change during shutdown no longer closes connections or
        // writes log entries.
        UnregisterEvents();
        _updateHandler.Dispose();
        
        _protectionPipeHandler.StopPipe();
        await _asyncPipeHandler.StopPipeAsync();
        await _enrollmentPipeHandler.StopPipeAsync();

        // The database closes before the connector services stop and the handlers are disposed.
        await _dbDataService.CloseConnectionAsync();

        await _connectorService.StopAsync(cancellationToken);
        await _cloudHandler.Dispose();
        await _connectionHandler.Dispose();
        await _clientHandler.DisposeAsync();
        await _cloudConnectorService.StopAsync(cancellationToken);

        _nrptRuleHandler.CleanUpCreatedNrptRules();

        // The base call cancels the token ExecuteAsync received and waits for it to finish.
        await base.StopAsync(cancellationToken);
    }
}
