/*
 * Answers a cloud job with the device's connection list plus the current user, SID, active-session
 * flag and client-open flag. System connections come from ConnectionStore. Per-user connections
 * come from the client over the pipe, arriving asynchronously through the
 * UserConnectionInformationsLoaded event. With no client connected, user data is cleared and the
 * reply is immediate. Otherwise whichever of the event or the timeout fires first unsubscribes and
 * sends; the timeout sends system connections only. The job is kept in fields for those callbacks,
 * and ConnectionRemoveCommand and ConnectionResetPinCommand call Execute to reply with the
 * refreshed list.
 */
using Solvelia.SSLVPN.Cloud.DTOs.Jobs;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.CloudEvents;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.Connections;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Win32.WTS;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Mappers;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.CloudCommands.Connections;

[SupportedOSPlatform("Windows")]
internal class ConnectionGetCommand : BaseCloudCommand, ICloudCommand
{
    private readonly IServiceLogger _serviceLogger;
    private readonly ConnectionStore _connectionStore;
    private readonly ServiceStore _serviceStore;
    private readonly AsyncPipeHandler _asyncPipeHandler;
    /// <summary>
    /// Set by Execute and read later by the event and timeout callbacks; null until the first
    /// Execute.
    /// </summary>
    private NotifyDTO _notifyDTO = null!;
    private JobReceivedDTO _jobReceivedDTO = null!;

    public ConnectionGetCommand(
        IServiceLogger serviceLogger,
        ConnectionStore connectionStore,
        ServiceStore serviceStore,
        CloudStore cloudStore,
        AsyncPipeHandler asyncPipeHandler)
        : base(serviceLogger, cloudStore, connectionStore)
    {
        _serviceLogger = serviceLogger;
        _connectionStore = connectionStore;
        _serviceStore = serviceStore;
        _asyncPipeHandler = asyncPipeHandler;
    }

    /// <summary>
    /// Unsubscribes first, so a late event does not send a second response for the same job.
    /// </summary>
    private async Task OnTimeout()
    {
        _connectionStore.UserConnectionInformationsLoaded -= OnUserConnectionInformationsLoaded;

        try
        {
            // Stale or partial user data is dropped, so the reply contains system connections
            // only.
            await _connectionStore.ClearUserConnectionInformations();

            await SendConnections();
            await _serviceLogger.LogWarning("Failed get user connections, sending system connections");
        }
        catch (Exception ex)
        {
            await _serviceLogger.LogError($"Failed send client open event, exception: '{ex.Message}'");
            await SendJobError(_notifyDTO, _jobReceivedDTO, "SYSTEM_EXCEPTION");
        }
    }

    private async Task SendConnections()
    {
        // Guards against a callback running before Execute has stored the job.
        if (_notifyDTO == null! || _jobReceivedDTO == null!)
        {
            await _serviceLogger.LogError("Failed sending connection information, reason: 'Notify or job is (null).'");
            return;
        }

        var connections = new List<ConnectionGetDTO>();

        foreach (var connection in _connectionStore.ConnectionList)
        {
            // System connections are mapped through ToInformationDTO first, then the user entries
            // are appended after them.
            connections.Add(ConnectionsMapper.Map(connection.ToInformationDTO()));
        }

        foreach (var userConnection in _connectionStore.UserConnectionInformations)
        {
            connections.Add(ConnectionsMapper.Map(userConnection));
        }

        // The WTS service is disposed at the end of the method. A session result of -1 is reported
        // as no active session.
        using var wtsService = WtsServiceFactory.Create();
        var eventData = new ClientOpenDTO
        {
            CurrentUser = _serviceStore.SystemInformation.CurrentUser.Name,
            CurrentSID = _serviceStore.SystemInformation.CurrentUser.Sid,
            ActiveSession = wtsService.GetActiveSession() != -1,
            ClientOpen = _serviceStore.ClientIsConnected,
            Connections = connections
        };

        var response = new JobResponseDTO<ClientOpenDTO>(_jobReceivedDTO, eventData)
        {
            Status = 200
        };

        await SendJobResponse(response, _notifyDTO, _jobReceivedDTO);
        // Each send path completes the cloud command here.
        await UpdateCloudCommandAsync(_jobReceivedDTO);
    }

    /// <summary>
    /// An async void event handler: exceptions are caught inside so they cannot escape the event
    /// raise. The handler unsubscribes and stops the timeout before sending, so OnTimeout does not
    /// also answer.
    /// </summary>
    private async void OnUserConnectionInformationsLoaded()
    {
        _connectionStore.UserConnectionInformationsLoaded -= OnUserConnectionInformationsLoaded;
        StopTimeouter();

        try
        {
            await SendConnections();
        }
        catch (Exception ex)
        {
            await _serviceLogger.LogError($"Failed send client open event, exception: '{ex.Message}'");
            await SendJobError(_notifyDTO, _jobReceivedDTO, "SYSTEM_EXCEPTION");
        }
    }

    public async Task Execute(NotifyDTO notifyDTO, JobReceivedDTO jobReceivedDTO)
    {
        _notifyDTO = notifyDTO;
        _jobReceivedDTO = jobReceivedDTO;

        await _serviceLogger.LogInfo("Sending connections...");

        if (!_serviceStore.ClientIsConnected)
        {
            await _connectionStore.ClearUserConnectionInformations();

            await SendConnections();
            return;
        }

        // The handler is subscribed and the timer started before the pipe request, so a fast
        // client reply is not missed.
        _connectionStore.UserConnectionInformationsLoaded += OnUserConnectionInformationsLoaded;
        StartTimeouter(OnTimeout);

        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_CONNECTION_GET,
            PayloadTypes.STRING,
            string.Empty);
    }
}
