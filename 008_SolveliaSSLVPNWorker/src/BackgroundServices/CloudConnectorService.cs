/*
 * Keeps one WebSocket connection from this Windows service to the cloud, opening it when the
 * service starts, when internet connectivity returns or when new tokens are applied. Each connect
 * first checks the access token, then builds a fresh client with its event handlers and connects
 * with system headers and the token. Incoming messages are routed by substring: "notify" makes the
 * service fetch every pending job over HTTP and run each one through the command mapper, "byebye"
 * closes the socket and schedules a delayed reconnect, and "action" handles unenroll. Store events
 * such as VPN client connection, security health changes and update availability are sent back to
 * the cloud as notification events over the open socket.
 */
using Microsoft.Extensions.Hosting;
using Solvelia.SSLVPN.Cloud;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs;
using Solvelia.SSLVPN.Cloud.Enumerations;
using Solvelia.SSLVPN.Cloud.EventArguments;
using Solvelia.SSLVPN.Cloud.Extensions;
using Solvelia.SSLVPN.Cloud.Services;
using Solvelia.SSLVPN.Cloud.ValueObjects;
using Solvelia.SSLVPN.Cloud.WebSockets;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Enumerations.Cloud;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Worker.Aggregates;
using Solvelia.SSLVPN.Worker.CloudCommands;
using Solvelia.SSLVPN.Worker.Local;
using Solvelia.SSLVPN.Worker.Managers;
using Solvelia.SSLVPN.Worker.Stores;
using Solvelia.SSLVPN.Worker.Utils;
using System.Net;
using System.Net.WebSockets;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.BackgroundServices;

[SupportedOSPlatform("windows")]
internal class CloudConnectorService : IHostedService
{
    private readonly IServiceLogger _logger;
    private readonly ICloudCommandMapper _cloudCommandMapper;
    private IWsClient? _wsClient;
    private readonly ServiceStore _serviceStore;
    private readonly CloudStore _cloudStore;
    private readonly Func<IWsClient, CloudEventManager> _cloudEventManagerFactory;
    /// <summary>
    /// Shared between GetJobsFromNotifyAsync and GetJobFromUrlAsync: the first clears it and loops
    /// until the second sets it after a fetch returns no job.
    /// </summary>
    private bool _notifyCompleted;
    private bool _isRunning;
    /// <summary>
    /// Starts from zero and is passed by ref to the jitter on each successful connect; WsReconnect
    /// reads NextConnectTryInSeconds from it to delay the next attempt.
    /// </summary>
    private WsLimits _wsLimits = new(0);
    private readonly IServiceRegistryProvider _serviceRegistryProvider;
    private readonly Debouncer _debouncer;
    /// <summary>
    /// Replaced on every WsReconnect call, so only the latest scheduled reconnect stays referenced
    /// here.
    /// </summary>
    private DelayedTimer? _delayTimer;
    private readonly WsJitter _jitter;

    /// <summary>
    /// Guards ConnectAsync against a second connect on the same client; CleanWsClient also clears
    /// it.
    /// </summary>
    private bool WsClientIsConnecting { get; set; }

    private SystemContext SystemInformation => _serviceStore.SystemInformation;
    private CloudContext CloudContext => _cloudStore.Context;
    internal bool WsIsConnected => _wsClient?.WsState == WebSocketState.Open;
    internal string WsServerUrl => CloudContext.EnrollmentProfile?.WebsocketServerUrl ?? string.Empty;
    /// <summary>
    /// Falls back to a new, empty token object when the store holds none, so callers never get
    /// null.
    /// </summary>
    internal AccessToken AccessToken => _cloudStore.Context.AccessToken ?? new();
    public bool IsRunning => _isRunning;

    public CloudConnectorService(IServiceLogger logger, ICloudCommandMapper cloudCommandMapper, ServiceStore serviceStore,
        CloudStore cloudStore, SystemInformationProvider systemInformationProvider, Func<IWsClient, CloudEventManager> cloudEventManagerFactory)
    {
        _logger = logger;
        _cloudCommandMapper = cloudCommandMapper;
        _serviceStore = serviceStore;
        _cloudStore = cloudStore;
        _cloudEventManagerFactory = cloudEventManagerFactory;
        // Update-available and client-open notifications go through this debouncer, so a burst of
        // store events produces a single cloud event.
        _debouncer = new Debouncer(1000);
        _jitter = new WsJitter(15);

        _serviceRegistryProvider = RegistryProviderFactory.CreateServiceRegistryProvider();
    }

    /// <summary>
    /// Called from StartAsync before the first connect attempt, so connectivity and token events
    /// that arrive during startup can already trigger a connect.
    /// </summary>
    private void RegisterEvents()
    {
        _cloudStore.EnrollmentReset += OnEnrollmentReset;
        _cloudStore.TokensSuccessfullyApplied += OnTokensSuccessfullyApplied;
        _serviceStore.InternetConnectivityEvent += OnInternetConnectivityEvent;
        _serviceStore.WscProviderHealthChangedEvent += OnWscProviderHealthChanged;
        _serviceStore.VpnClientConnectedEvent += OnVpnClientConnected;
        _serviceStore.UpdateAvaliableEvent += OnUpdateAvaliableEvent;
    }

    private void UnregisterEvents()
    {
        _cloudStore.EnrollmentReset -= OnEnrollmentReset;
        _cloudStore.TokensSuccessfullyApplied -= OnTokensSuccessfullyApplied;
        _serviceStore.InternetConnectivityEvent -= OnInternetConnectivityEvent;
        _serviceStore.WscProviderHealthChangedEvent -= OnWscProviderHealthChanged;
        _serviceStore.VpnClientConnectedEvent -= OnVpnClientConnected;
        _serviceStore.UpdateAvaliableEvent -= OnUpdateAvaliableEvent;
    }

    private void OnUpdateAvaliableEvent(object? sender, EventArgs e)
    {
        _debouncer.Debounce(async () =>
        {
            await SendNotifEvent(EventSubTypes.UpdateAvaliable);
        });
    }

    /// <summary>
    /// Only closes the socket; the client object is neither disposed nor replaced here.
    /// </summary>
    private async void OnEnrollmentReset()
    {
        await CloseWsClientAsync();
    }

    private void OnVpnClientConnected(object? sender, EventArgs e)
    {
        _debouncer.Debounce(async () =>
        {
            await SendNotifEvent(EventSubTypes.ClientOpen);
        });
    }

    private async void OnInternetConnectivityEvent(object? sender, EventArgs e)
    {
        // Triggers a connect only when connectivity is reported as Connected and no socket is
        // open.
        if (_serviceStore.InternetConnectivity == NetworkConnectivity.Connected && WsIsConnected == false)
        {
            await ConnectToCloudAsync();
        }
    }

    /// <summary>
    /// Unlike the update and client-open events, security changes are sent at once without
    /// debouncing.
    /// </summary>
    private async void OnWscProviderHealthChanged(object? sender, EventArgs e)
    {
        await SendNotifEvent(EventSubTypes.SecurityChanged);
    }

    /// <summary>
    /// Events are dropped with an error log, not queued, while no socket is open. The event manager
    /// comes from the injected factory, bound to the current client.
    /// </summary>
    private async Task SendNotifEvent(EventSubTypes eventSubTypes)
    {
        if (_wsClient is null || WsIsConnected == false)
        {
            await _logger.LogError($"Failed send cloud event '{eventSubTypes}', exception: 'WsClient ist not connected.'");
            return;
        }

        try
        {
            await _cloudEventManagerFactory(_wsClient).Manage(eventSubTypes);
        }
        catch (Exception ex)
        {
            await _logger.LogError($"Failed send cloud event '{eventSubTypes}', exception: '{ex.Message}'");
        }
    }

    /// <summary>
    /// The wait is the current limit plus the extra delay; for example, NextConnectTryInSeconds 30
    /// with a byebye Wait of 10 schedules ConnectToCloudAsync in 40 seconds. A null delay counts as
    /// zero.
    /// </summary>
    private async ValueTask WsReconnect(long? delay = 0)
    {
        try
        {
            int delayInSeconds = _wsLimits.NextConnectTryInSeconds + (int)(delay ?? 0);
            await _logger.LogInfo($"WebSocket is reconnecting in '{delayInSeconds}' seconds");

            _delayTimer = new DelayedTimer(async () =>
            {
                await ConnectToCloudAsync();
            });
            _delayTimer.Start((int)_wsLimits.NextConnectTryInSeconds + (int)(delay ?? 0));
        }
        catch (Exception ex)
        {
            await _logger.LogWarning("Failed reconnect to cloud, exception: '" + ex.Message + "'");
        }
    }

    /// <summary>
    /// A new token is sent only when a connection is made, so an open socket is torn down and
    /// rebuilt to carry it.
    /// </summary>
    private async void OnTokensSuccessfullyApplied()
    {
        if (WsIsConnected == false)
        {
            await ConnectToCloudAsync();
        }
        else
        {
            await CleanWsClient();
            await ConnectToCloudAsync();
        }
    }

    /// <summary>
    /// Handlers attach to whatever client is in _wsClient at the time, so this must run after a new
    /// client is assigned.
    /// </summary>
    private void RegisterWsEvents()
    {
        if (_wsClient is not null)
        {
            _wsClient.WsConnectedEvent += OnWsConnectedEvent;
            _wsClient.WsDisconnectedEvent += OnWsDisconnectedEvent;
            _wsClient.WsDataReceivedEvent += OnWsDataReceivedEvent;
            _wsClient.WsErrorEvent += OnWsErrorEvent;
        }
    }

    private void UnregisterWsEvents()
    {
        if (_wsClient is not null)
        {
            _wsClient.WsConnectedEvent -= OnWsConnectedEvent;
            _wsClient.WsDisconnectedEvent -= OnWsDisconnectedEvent;
            _wsClient.WsDataReceivedEvent -= OnWsDataReceivedEvent;
            _wsClient.WsErrorEvent -= OnWsErrorEvent;
        }
    }

    private async void OnWsDataReceivedEvent(object? sender, WsDataReceivedArgs args)
    {
        await ProccesCommandAsync(args.Data.ToString());
    }

    /// <summary>
    /// Checks run in order on the raw text, so a message containing both "notify" and "byebye" is
    /// handled as a notify. Each branch deserializes with a new receive service.
    /// </summary>
    private async Task ProccesCommandAsync(string data)
    {
        IReceiveService receiveService = ReceiveServiceFactory.CreateReceiveService();

        if (data.Contains("notify"))
        {
            NotifyDTO notifyDTO = await receiveService.GetDtoObject<NotifyDTO>(data);
            await GetJobAsync(notifyDTO);
        }
        else if (data.Contains("byebye"))
        {
            ByeByeDTO byebyeReceivedDTO = await receiveService.GetDtoObject<ByeByeDTO>(data);
            await _logger.LogInfo("ByeBye received, message: '" + byebyeReceivedDTO?.Payload?.Message + "'");

            // The socket is closed before the reconnect is scheduled, and the server's Wait value
            // is added to the usual reconnect delay.
            await CloseWsClientAsync();
            await WsReconnect(byebyeReceivedDTO?.Payload?.Wait);
        }
        else if (data.Contains("action"))
        {
            await HandleActionReceived(data);
        }
        else
        {
            await _logger.LogWarning("Receivend unknown notify, data: '" + data + "'");
        }
    }

    /// <summary>
    /// A 404 from the job endpoint means the queue is drained and is logged as such. Every failure,
    /// 404 or not, returns null, which also ends the fetch loop in GetJobsFromNotifyAsync.
    /// </summary>
    private async Task<JobReceivedDTO?> GetJob(NotifyDTO notifyDTO)
    {
        try
        {
            using IJobService jobService = JobServiceFactory.CreateJobService();
            return await jobService.GetJobAsync(AccessToken, notifyDTO);
        }
        catch (HttpRequestException ex)
        {
            if (ex.StatusCode == HttpStatusCode.NotFound)
            {
                await _logger.LogInfo("Got all cloud jobs");
            }

            return null;
        }
        catch (Exception ex)
        {
            await _logger.LogWarning("Failed get job, exception: '" + ex.Message + "'");
            return null;
        }
    }

    private async Task ExecuteJob(NotifyDTO notifyDTO, JobReceivedDTO jobReceivedDTO)
    {
        try
        {
            // A null command is turned into an exception so that an unmapped job takes the same
            // path as a failing one: the error is reported to the cloud, then logged.
            var cloudCommand = _cloudCommandMapper.CreateCommand(jobReceivedDTO.GetJobType(), jobReceivedDTO.GetModule(), jobReceivedDTO.GetCommand()) ?? throw new InvalidOperationException("Failed create command");
            await cloudCommand.Execute(notifyDTO, jobReceivedDTO);
        }
        catch (Exception ex)
        {
            await SendJobError(notifyDTO, jobReceivedDTO, ex.Message);
            await _logger.LogError("Failed execute job, exception: '" + ex.Message + "'");
        }
    }

    /// <summary>
    /// Failures here are only logged, so a job error that cannot be delivered never stops the
    /// remaining jobs.
    /// </summary>
    private async Task SendJobError(NotifyDTO notifyDTO, JobReceivedDTO jobReceivedDTO, string message)
    {
        try
        {
            using IJobService jobService = JobServiceFactory.CreateJobService();
            await jobService.SendJobErrorAsync(notifyDTO, jobReceivedDTO, AccessToken, message);
        }
        catch (Exception ex)
        {
            await _logger.LogWarning($"Failed send job error, exception: '" + ex.Message + "'");
        }
    }

    /// <summary>
    /// Fetches repeatedly until GetJob yields null; all jobs are collected first and only run after
    /// the loop ends. If the server keeps returning jobs, the loop keeps going.
    /// </summary>
    private async Task<List<JobReceivedDTO>> GetJobsFromNotifyAsync(NotifyDTO notifyDTO)
    {
        _notifyCompleted = false;
        List<JobReceivedDTO> jobs = [];

        while (_notifyCompleted == false)
        {
            JobReceivedDTO? jobReceivedDTO = await GetJobFromUrlAsync(notifyDTO);
            if (jobReceivedDTO != null)
            {
                jobs.Add(jobReceivedDTO);
            }
        }

        return jobs;
    }

    /// <summary>
    /// Jobs run one after another in fetch order, and a failing job does not stop the ones after
    /// it.
    /// </summary>
    private async Task GetJobAsync(NotifyDTO notifyDTO)
    {
        if (notifyDTO == null)
        {
            await _logger.LogWarning("Notify object is (null)");
            return;
        }

        var jobs = await GetJobsFromNotifyAsync(notifyDTO);
        await _logger.LogInfo($"Got '{jobs.Count}' jobs from cloud");
        foreach (JobReceivedDTO jobReceivedDTO in jobs)
        {
            await ExecuteJob(notifyDTO, jobReceivedDTO);
        }
    }

    private async Task<JobReceivedDTO?> GetJobFromUrlAsync(NotifyDTO notifyDTO)
    {
        JobReceivedDTO? jobReceivedDTO = await GetJob(notifyDTO);
        if (jobReceivedDTO == null)
        {
            _notifyCompleted = true;
            return null;
        }
        return jobReceivedDTO;
    }

    /// <summary>
    /// Only "unenroll" is recognized; it runs the mapped client unenroll command with new, empty
    /// notify and job objects because no job was fetched.
    /// </summary>
    private async Task HandleActionReceived(string data)
    {
        if (data.Contains("unenroll"))
        {
            var cloudCommand = _cloudCommandMapper.CreateCommand(JobType.action, JobModuleType.client, JobCommandType.unenroll);
            if (cloudCommand == null)
            {
                await _logger.LogWarning("Failed execute job, data: '" + data + "'");
                return;
            }

            await cloudCommand.Execute(new(), new());
        }
        else
        {
            await _logger.LogWarning("Receivend unknown action, data: '" + data + "'");
        }
    }

    /// <summary>
    /// The jitter gets the limits by ref and returns a minute count; a non-zero count is only
    /// logged. After the connected state is stored, an update-available event is sent directly on
    /// every connect, without the debouncer.
    /// </summary>
    private async void OnWsConnectedEvent(object? sender, WsConnectedArgs args)
    {
        int jitterMinutes = _jitter.Jitter(ref _wsLimits);
        if (jitterMinutes != 0)
        {
            await _logger.LogInfo($"Jitter started for {jitterMinutes} minutes");
        }

        await _cloudStore.UpdateCloudConnectionAsync(DateTime.Now, CloudStatus.CONNECTED, args.Endpoint);
        await _logger.LogInfo($"Cloud connection established, endpoint: '{args.Endpoint}'");
        await _cloudStore.SetWebSocketState(_wsClient?.WsState ?? WebSocketState.None);
        await SendNotifEvent(EventSubTypes.UpdateAvaliable);
    }

    /// <summary>
    /// Records the disconnect and releases the client but schedules no reconnect; reconnects come
    /// from the error handler, byebye, connectivity or token events.
    /// </summary>
    private async void OnWsDisconnectedEvent(object? sender, WsDisconnectedArgs args)
    {
        await _cloudStore.UpdateCloudConnectionAsync(DateTime.Now, CloudStatus.DISCONNECTED, args.Endpoint);
        await _logger.LogInfo("Closed cloud connection, close status: '" + args.WsReceiveResult?.CloseStatus + "'");
        await CleanWsClient();
    }

    /// <summary>
    /// Unlike a plain disconnect, an error releases the client and schedules a reconnect after the
    /// current limit delay with no extra wait.
    /// </summary>
    private async void OnWsErrorEvent(object? sender, WsErrorArgs args)
    {
        await _cloudStore.UpdateCloudConnectionAsync(DateTime.Now, CloudStatus.EXCEPTION, args.Endpoint);
        await _logger.LogError("Failed connecting to cloud, exception: '" + args.Exception.Message + "'");
        await CleanWsClient();
        await WsReconnect();
    }

    /// <summary>
    /// A failure to create the client is only logged, and ConnectAsync then runs against whatever
    /// _wsClient holds.
    /// </summary>
    private async Task InitializieWsClient(string endpoint)
    {
        try
        {
            // A client still connecting or open is closed and released before it is replaced.
            await CleanWsClient();
            _wsClient = WsClientFactory.CreateWsClient(endpoint);
            RegisterWsEvents();
        }
        catch (Exception ex)
        {
            await _logger.LogError("Failed creating web socket client, exception: '" + ex.Message + "'");
        }
    }

    /// <summary>
    /// Requires InitializieWsClient to have run first. Headers carry the current version, OS
    /// architecture and machine id, and the callback passes client messages to the service log.
    /// </summary>
    private async Task ConnectAsync()
    {
        if (_wsClient is null)
        {
            await _logger.LogError("Web socket client ist not initialized");
            return;
        }

        if (WsClientIsConnecting)
        {
            await _logger.LogInfo("Already connecting or connected to cloud");
            return;
        }

        WsClientIsConnecting = true;

        WsHeaders wsHeaders = new(SystemInformation.CurrentVersion, SystemInformation.Identity.OsArchitecture, SystemInformation.MachineId);
        await _wsClient.ConnectAsync(wsHeaders, AccessToken, async (string msg) =>
        {
            await _logger.LogInfo(msg);
        });

        WsClientIsConnecting = false;
    }

    private async Task ConnectToCloudAsync()
    {
        // Connecting is attempted only when the token check passes; Invalid or Expired marks the
        // token RenewRequired and schedules no retry here.
        if (await CheckAccessToken(CloudContext.AccessToken!))
        {
            await InitializieWsClient(WsServerUrl);
            await ConnectAsync();
        }
        else
        {
            await _logger.LogWarning("Failed connect to cloud, access token status: '" + _cloudStore.Context.AccessToken?.TokenStatus + "'");
            await _cloudStore.SetAccessTokenStatus(TokenStatus.RenewRequired);
        }
    }

    /// <summary>
    /// Only Invalid and Expired fail; any other status returned by CheckToken lets the connect go
    /// ahead. The token's validity window is logged either way.
    /// </summary>
    private async Task<bool> CheckAccessToken(AccessToken accessToken)
    {
        TokenStatus status = await accessToken.CheckToken();
        var jwt = accessToken?.ConvertToJwtObject();
        await _logger.LogInfo($"AccessToken, status: '{status}', valid from: " + jwt?.ValidFrom + ", valid to: " + jwt?.ValidTo);

        if (status == TokenStatus.Invalid || status == TokenStatus.Expired)
        {
            return false;
        }

        return true;
    }

    private async Task CleanWsClient()
    {
        if (_wsClient is null)
        {
            return;
        }

        try
        {
            // Handlers are removed before closing, so events raised while the socket shuts down no
            // longer reach this service.
            UnregisterWsEvents();
            await _wsClient.CloseAsync();
            await _wsClient.DisposeAsync();
            // The old ConnectAsync resets the flag only once its read loop has ended, which may
            // come after the reconnect that follows this cleanup.
            WsClientIsConnecting = false;
            await _cloudStore.SetWebSocketState(WebSocketState.None);
        }
        catch (Exception ex)
        {
            await _logger.LogWarning("Failed cleanup ws client, exception: '" + ex.Message + "'");
        }
    }

    /// <summary>
    /// Unlike CleanWsClient, this keeps the event handlers registered and does not dispose the
    /// client.
    /// </summary>
    private async Task CloseWsClientAsync()
    {
        if (_wsClient is not null)
        {
            await _wsClient.CloseAsync();
        }
    }

    /// <summary>
    /// Connects at once only if no socket is already open; later reconnects are driven by the
    /// registered events.
    /// </summary>
    public async Task StartAsync(CancellationToken cancellationToken)
    {
        _isRunning = true;

        RegisterEvents();
        if (WsIsConnected == false)
        {
            await ConnectToCloudAsync();
        }
    }

    /// <summary>
    /// Jitter is stopped and store events are removed before the socket is closed, so no store
    /// event can start a new connection during shutdown.
    /// </summary>
    public async Task StopAsync(CancellationToken cancellationToken)
    {
        _isRunning = false;
        _jitter.StopJitter();
        UnregisterEvents();
        await CloseWsClientAsync();
    }
}
