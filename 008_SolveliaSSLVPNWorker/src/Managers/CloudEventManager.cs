/*
 * Sends notify events to the cloud over the WebSocket client, each as a JSON-serialized
 * SendNotifyEventDTO. Manage chooses the path. ClientOpen and Startup each subscribe to a one-shot
 * event, start a DelayedTimer of TIMEOUT_IN_SECONDS, trigger the work that raises that event, and
 * return without waiting. Every other subtype is sent at once with the current system information.
 * If the timeout fires first, it unsubscribes the handler; if the handler runs first, it
 * unsubscribes itself and stops the timer. Before the startup event is sent, the stored machine
 * checksum is compared and the machine id is replaced if the checksum changed.
 */
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.CloudEvents;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.Connections;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.SystemInformation;
using Solvelia.SSLVPN.Cloud.Enumerations;
using Solvelia.SSLVPN.Cloud.WebSockets;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DTOs.Update;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Win32.WTS;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Local;
using Solvelia.SSLVPN.Worker.Mappers;
using Solvelia.SSLVPN.Worker.Stores;
using Solvelia.SSLVPN.Worker.Utils;

namespace Solvelia.SSLVPN.Worker.Managers;

[System.Runtime.Versioning.SupportedOSPlatform("Windows")]
internal class CloudEventManager : ManagerBase
{
    private readonly IWsClient _wsClient;
    private readonly IServiceLogger _logger;
    private readonly IServiceRegistryProvider _serviceRegistryProvider;
    private readonly ConnectionStore _connectionStore;
    private readonly AsyncPipeHandler _asyncPipeHandler;
    private readonly SystemInformationProvider _systemInformationProvider;
    private DelayedTimer? _timeoutTimer;
    private DelayedTimer? _startupTimeoutTimer;

    public CloudEventManager(IWsClient wsClient,
                             IServiceLogger serviceLogger,
                             IServiceRegistryProvider serviceRegistryProvider,
                             ServiceStore serviceStore,
                             ConnectionStore connectionStore,
                             AsyncPipeHandler asyncPipeHandler,
                             SystemInformationProvider systemInformationProvider)
        : base(serviceStore)
    {
        _wsClient = wsClient;
        _logger = serviceLogger;
        _serviceRegistryProvider = serviceRegistryProvider;
        _connectionStore = connectionStore;
        _asyncPipeHandler = asyncPipeHandler;
        _systemInformationProvider = systemInformationProvider;
    }

    /// <summary>
    /// Merges the store's ConnectionList and the per-user connection information into one mapped
    /// list, and sends it with the current user, the user's SID and the session state.
    /// </summary>
    private async Task SendClientOpenEvent()
    {
        List<ConnectionGetDTO> cnnInfos = [];

        foreach (var cnn in _connectionStore.ConnectionList)
        {
            cnnInfos.Add(ConnectionsMapper.Map(cnn.ToInformationDTO()));
        }

        foreach (var connectionInformation in _connectionStore.UserConnectionInformations)
        {
            cnnInfos.Add(ConnectionsMapper.Map(connectionInformation));
        }

        using IWtsService wtsService = WtsServiceFactory.Create();

        // ActiveSession is true whenever GetActiveSession returns anything other than -1.
        // ClientOpen reflects the shared ServiceStore state.
        ClientOpenDTO clientOpenDTO = new()
        {
            CurrentUser = SystemInformation.CurrentUser.Name,
            CurrentSID = SystemInformation.CurrentUser.Sid,
            ActiveSession = wtsService.GetActiveSession() != -1,
            ClientOpen = ClientIsConnected,
            Connections = cnnInfos
        };

        string jsonString = JsonConvert.SerializeObject(new SendNotifyEventDTO<ClientOpenDTO>(EventSubTypes.ClientOpen, clientOpenDTO));
        await _wsClient.SendAsync(jsonString);
    }

    /// <summary>
    /// The handler is subscribed and the timer started before CMD_CONNECTION_GET is sent, so an
    /// event raised quickly after the send is not missed. If UserConnectionInformationsLoaded is
    /// not raised within 10 seconds, OnClientOpenTimeout sends the event anyway.
    /// </summary>
    private async ValueTask InitalizeClientOpen()
    {
        _connectionStore.UserConnectionInformationsLoaded += OnUserConnectionInformationsLoaded;

        _timeoutTimer = new DelayedTimer(async () => await OnClientOpenTimeout());
        _timeoutTimer.Start(TIMEOUT_IN_SECONDS);

        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_CONNECTION_GET, PayloadTypes.STRING, string.Empty);
    }

    /// <summary>
    /// This is an async void handler, so send failures are caught and logged here; nothing else
    /// could observe them.
    /// </summary>
    private async void OnUserConnectionInformationsLoaded()
    {
        _connectionStore.UserConnectionInformationsLoaded -= OnUserConnectionInformationsLoaded;

        _timeoutTimer?.Stop();

        try
        {
            await SendClientOpenEvent();
        }
        catch (Exception ex)
        {
            await _logger.LogError($"Failed send client open event, exception: '{ex.Message}'");
        }
    }

    /// <summary>
    /// Builds the DTO from the shared SystemContext and the last update record read from the
    /// registry. When no record is stored, an empty UpdateOutputDTO is used.
    /// </summary>
    private async Task SendNotifEvent(EventSubTypes eventSubTypes)
    {
        SystemInformationDTO information = SystemContextMapper.Map(SystemInformation, _serviceRegistryProvider.ReadLastUpdate() ?? new UpdateOutputDTO());
        SendNotifyEventDTO<SystemInformationDTO> sendNotifyEvent = new(eventSubTypes, information);
        string jsongString = JsonConvert.SerializeObject(sendNotifyEvent);

        await _logger.LogInfo($"Sending event '{eventSubTypes}'");

        await _wsClient.SendAsync(jsongString);
    }

    /// <summary>
    /// Returns at once. The startup event is sent later by OnInformationGathered; if gathering does
    /// not finish within 10 seconds, OnStartupTimeout only logs an error.
    /// </summary>
    private ValueTask InitializeStartup()
    {
        _systemInformationProvider.InformationGathered += OnInformationGathered;

        _startupTimeoutTimer = new DelayedTimer(async () => await OnStartupTimeout());
        _startupTimeoutTimer.Start(TIMEOUT_IN_SECONDS);

        _systemInformationProvider.GatherDynamicInformationTask();

        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// The checksum is a SHA-256 over SystemInformation.Identity, compared ordinally, with three
    /// outcomes. With no saved checksum, the current one is written and the machine id is kept. An
    /// equal checksum changes nothing. A different checksum is written along with a new GUID as the
    /// machine id.
    /// </summary>
    private async ValueTask CheckMachineChecksumAsync()
    {
        await _logger.LogInfo($"Reading saved machine checksum");

        string? savedChecksum = _serviceRegistryProvider.ReadMachineCheksum();

        if (string.IsNullOrEmpty(savedChecksum))
        {
            await _logger.LogInfo($"No machine checksum was saved, generating new");

            string newChecksum = Generators.HashGenerator.GenerateObjectSHA256Sum(SystemInformation.Identity);
            await _logger.LogInfo($"Machine checksum '{newChecksum}'");

            _serviceRegistryProvider.WriteMachineCheksum(newChecksum);
            return;
        }

        await _logger.LogInfo($"Generating checksum of readed system informations");
        string checksum = Generators.HashGenerator.GenerateObjectSHA256Sum(SystemInformation.Identity);

        if (string.Equals(savedChecksum, checksum, StringComparison.Ordinal))
        {
            await _logger.LogInfo($"System informations equals");
            return;
        }

        await _logger.LogWarning($"Saved machine checksum '{savedChecksum}' current generated '{checksum}' differs, writing current generated");
        _serviceRegistryProvider.WriteMachineCheksum(checksum);

        await _logger.LogWarning($"Generating new app guid");
        string id = Guid.NewGuid().ToString();

        await _logger.LogInfo($"Writing new generade app guid '{id}'");
        _serviceRegistryProvider.WriteMachineId(id);

        // The registry keeps the dashed GUID, while SystemInformation gets the dashless lower-case
        // form. For example, 3f2504e0-4f89-11d3-9a0c-0305e82c3301 becomes
        // 3f2504e04f8911d39a0c0305e82c3301.
        string machineId = id.Replace("-", "")
                             .ToLowerInvariant();

        await _logger.LogInfo($"Converted new guid to new machine id '{machineId}'");
        SystemInformation.MachineId = machineId;
    }

    /// <summary>
    /// Failures are only logged as warnings, so the startup event is still sent afterwards.
    /// </summary>
    private async ValueTask CheckMachineIdAsync()
    {
        try
        {
            await CheckMachineChecksumAsync();
        }
        catch (Exception ex)
        {
            await _logger.LogWarning("Failed check machine id, exception: '{ex}'", ex.Message);
        }
    }

    private async void OnInformationGathered()
    {
        _systemInformationProvider.InformationGathered -= OnInformationGathered;

        _startupTimeoutTimer?.Stop();

        await CheckMachineIdAsync();

        try
        {
            await SendNotifEvent(EventSubTypes.Startup);
        }
        catch (Exception ex)
        {
            await _logger.LogError($"Failed send startup event, exception: '{ex.Message}'");
        }
    }

    /// <summary>
    /// Runs when the loaded event has not arrived within 10 seconds. The user connection
    /// information is cleared before the event is built, and the event is then sent with whatever
    /// the store holds.
    /// </summary>
    private async Task OnClientOpenTimeout()
    {
        _connectionStore.UserConnectionInformationsLoaded -= OnUserConnectionInformationsLoaded;

        try
        {
            await _connectionStore.ClearUserConnectionInformations();
            await SendClientOpenEvent();
        }
        catch (Exception ex)
        {
            await _logger.LogError($"Failed send client open event, exception: '{ex.Message}'");
        }
    }

    /// <summary>
    /// On startup timeout nothing is sent; the handler is only detached and an error is logged.
    /// </summary>
    private async Task OnStartupTimeout()
    {
        _systemInformationProvider.InformationGathered -= OnInformationGathered;
        await _logger.LogError($"Failed send event, exception: 'Timeout.'");
    }

    /// <summary>
    /// For ClientOpen and Startup this returns after setting up the waits, so those events are sent
    /// after Manage completes. For other subtypes, send failures are logged rather than thrown.
    /// </summary>
    public async ValueTask Manage(EventSubTypes eventSubTypes)
    {
        if (eventSubTypes == EventSubTypes.ClientOpen)
        {
            await InitalizeClientOpen();
            return;
        }

        else if (eventSubTypes == EventSubTypes.Startup)
        {
            await InitializeStartup();
            return;
        }

        try
        {
            await SendNotifEvent(eventSubTypes);
        }
        catch (Exception ex)
        {
            await _logger.LogError($"Failed send '{eventSubTypes}' event, exception: '{ex.Message}'");
        }
    }
}
