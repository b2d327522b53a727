/*
 * Stops a VPN connection for a cloud job. Execute checks through LookForStatusAsync whether the
 * connection is active. If it is not, the current connection list is reported at once. Otherwise
 * the matching connector is found in ConnectionStore, its disconnected event is subscribed, the
 * timeout starts, and ConnectorService is asked to disconnect. The wait ends either when the event
 * reports the list and updates the command, or when the timeout replies TIMEOUT; each path first
 * detaches the handler.
 */
using Newtonsoft.Json;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.Connections;
using Solvelia.SSLVPN.Extensions;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Worker.BackgroundServices;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.CloudCommands.Connections
{
    [SupportedOSPlatform("Windows")]
    internal class ConnectionStopCommand : BaseCloudCommand, ICloudCommand
    {
        private readonly IServiceLogger _logger;
        private readonly ConnectionStore _connectionStore;
        private readonly ConnectorService _connectorService;
        private readonly ConnectionGetCommand _connectionGetCommand;
        /// <summary>
        /// Kept so that both the disconnected handler and the timeout can unsubscribe from the
        /// connector being stopped.
        /// </summary>
        private IConnector? _connector;
        private NotifyDTO? _notifyDTO;
        private JobReceivedDTO? _jobReceivedDTO;

        public ConnectionStopCommand(IServiceLogger logger, CloudStore cloudStore, ConnectionStore connectionStore,
            ConnectorService connectorService, ConnectionGetCommand connectionGetCommand) : base(logger, cloudStore, connectionStore)
        {
            _logger = logger;
            _connectionStore = connectionStore;
            _connectorService = connectorService;
            _connectionGetCommand = connectionGetCommand;
        }

        /// <summary>
        /// Nothing awaits this async void handler, so exceptions from the report are caught and
        /// logged inside it.
        /// </summary>
        private async void OnConnectionDisconnectedEvent(IConnector arg1, Solvelia.SSLVPN.Models.Connection arg2)
        {
            if (_connector is not null)
            {
                _connector.ConnectionDisconnectedEvent -= OnConnectionDisconnectedEvent;
            }

            // The timeout is stopped before the null check, so it cannot fire after the disconnect
            // even if the report cannot be sent.
            StopTimeouter();
            if (_notifyDTO is null || _jobReceivedDTO is null)
            {
                await _logger.LogError("Failed execute connections get, notify or job was (null)");
                return;
            }

            // If ConnectionGetCommand throws, the update is skipped and only the log records the
            // failure.
            try
            {
                await _connectionGetCommand.Execute(_notifyDTO, _jobReceivedDTO);
                await UpdateCloudCommandAsync(_jobReceivedDTO);
            }
            catch (Exception ex)
            {
                await _logger.LogError($"Failed execute connections get, exception: '{ex.Message}'");
            }
        }

        private async Task OnTimeout()
        {
            if (_connector is not null)
            {
                _connector.ConnectionDisconnectedEvent -= OnConnectionDisconnectedEvent;
            }

            await SendJobError(_notifyDTO!, _jobReceivedDTO!, "TIMEOUT");

            await UpdateCloudCommandAsync(_jobReceivedDTO!);
        }

        private async Task PerformDisconnectAsync(ConnectionStopDTO connectionStopDTO)
        {
            try
            {
                // Matches the connection id ordinally. With no match ThrowIfNull throws and the
                // catch below handles it, so no handler is attached, no timeout starts, and no
                // reply or update is sent.
                _connector = _connectionStore.ConnectorList.FirstOrDefault(connector => connector.Connection.Id.Equals(connectionStopDTO.ConnectionId, StringComparison.Ordinal));
                ArgumentNullException.ThrowIfNull(_connector, nameof(_connector));
            
                // The handler and timeout are set up before Disconnect, so a disconnect raised
                // during the call is still seen.
                _connector.ConnectionDisconnectedEvent += OnConnectionDisconnectedEvent;

                StartTimeouter(OnTimeout);

                // An exception from Disconnect is only logged; the timeout already started then
                // replies TIMEOUT unless the event still arrives.
                await _connectorService.Disconnect(connectionStopDTO.ConnectionId);
            }
            catch (Exception ex)
            {
                await _logger.LogError($"Failed execute disconnect for '{connectionStopDTO.ConnectionId}', exception: '{ex.Message}'");
            }
        }
        
        public async Task Execute(NotifyDTO notifyDTO, JobReceivedDTO jobReceivedDTO)
        {
            _notifyDTO = notifyDTO;
            _jobReceivedDTO = jobReceivedDTO;
            
            var connectionStopDTO = JsonConvert.DeserializeObject<ConnectionStopDTO>(jobReceivedDTO.Payload.Data.ToString() ?? string.Empty) ?? 
                                    throw new InvalidOperationException("CONNECTION_STOP_INVALID_ID");
            
            await _logger.LogInfo($"Stopping connection id = {connectionStopDTO.ConnectionId}");
            
            if (await LookForStatusAsync(connectionStopDTO.ConnectionId))
            {
                await PerformDisconnectAsync(connectionStopDTO);
            }
            else
            {
                // An inactive connection has nothing to stop, so the job is answered with the
                // current connection list.
                await _connectionGetCommand.Execute(notifyDTO, jobReceivedDTO);
                await UpdateCloudCommandAsync(jobReceivedDTO);
            }
        }
    }
}
