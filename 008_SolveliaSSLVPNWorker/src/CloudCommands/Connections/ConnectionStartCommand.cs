/*
 * Starts a VPN connection for a cloud job. Execute rejects the job once five or more connectors
 * exist. If LookForStatusAsync reports the connection already active, it only reports the
 * connection list. Otherwise it connects a matching system connection through ConnectorService, or
 * asks the client over the pipe to connect a user connection and waits for ConnectionStore to
 * report it. Connector connected or failed events, or the timeout, end the wait; the events
 * trigger a single ConnectionGetCommand report through a delayed timer. Job, notify and target id
 * live in fields shared by these callbacks.
 */
using Newtonsoft.Json;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.Connections;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Extensions;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;
using Solvelia.SSLVPN.Worker.BackgroundServices;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Utils;
using Solvelia.SSLVPN.Logging.Loggers;

namespace Solvelia.SSLVPN.Worker.CloudCommands.Connections
{
    [SupportedOSPlatform("Windows")]
    internal class ConnectionStartCommand : BaseCloudCommand, ICloudCommand
    {
        /// <summary>
        /// Target id from the payload; OnUserConnectionConnecting compares it ordinally with the id
        /// of the reported connector's connection.
        /// </summary>
        private string _connectionsId = string.Empty;

        private IConnector? _connector;
        private readonly IServiceLogger _serviceLogger;
        private readonly ConnectionStore _connectionStore;
        private readonly AsyncPipeHandler _asyncPipeHandler;
        private readonly ConnectorService _connectorService;
        private readonly ConnectionGetCommand _connectionsGetCommand;
        private NotifyDTO? _notifyDTO;
        private JobReceivedDTO? _jobReceivedDTO;
        /// <summary>
        /// Makes ConnectionGetCommand run at most once per instance, even if both a connector event
        /// and another path call ExecuteConnectionGetCommand. The flag is not reset anywhere here.
        /// </summary>
        private bool _alreadyExecuted;

        public ConnectionStartCommand(IServiceLogger serviceLogger, ConnectionStore connectionStore, CloudStore cloudStore, 
            AsyncPipeHandler asyncPipeHandler, ConnectorService connectorService, ConnectionGetCommand connectionGetCommand) 
            : base(serviceLogger, cloudStore, connectionStore)
        {
            _serviceLogger = serviceLogger;
            _connectionStore = connectionStore;
            _asyncPipeHandler = asyncPipeHandler;
            _connectorService = connectorService;
            _connectionsGetCommand = connectionGetCommand;
        }

        private async Task ExecuteConnectionGetCommand()
        {
            if (_notifyDTO is null || _jobReceivedDTO is null)
            {
                await _serviceLogger.LogError("Failed execute connections get, notify or job was (null)");
                return;
            }

            if (!_alreadyExecuted)
            {
                _alreadyExecuted = true;
                await _connectionsGetCommand.Execute(_notifyDTO, _jobReceivedDTO);
            }
        }

        private void RegisterConnectorEvents()
        {
            if (_connector is not null)
            {
                _connector.ConnectionConnectedEvent += OnConnectionConnectedEvent;
                _connector.ConnectionFailedEvent += OnConnectionFailedEvent;
            }
        }

        private void UnregisterConnectorEvents()
        {
            if (_connector is not null)
            {
                _connector.ConnectionConnectedEvent -= OnConnectionConnectedEvent;
                _connector.ConnectionFailedEvent -= OnConnectionFailedEvent;
            }
        }
        
        private async Task PerformConnectAsync(Solvelia.SSLVPN.Models.Connection connection)
        {
            // The connector is created for a free id, and its events are attached before Connect
            // is awaited, so an outcome raised during Connect reaches the handlers.
            var connectorId = _connectorService.FindFreeConnector();
            _connector = _connectorService.CreateConnector(connectorId, connection);
            
            RegisterConnectorEvents();
            
            await _connectorService.Connect(connection, _connector);
        }

        /// <summary>
        /// Both handlers are detached first so a later event from the same connector cannot report
        /// again. The report is then scheduled through a DelayedTimer started with 1 instead of
        /// being awaited inside the event.
        /// </summary>
        private void OnConnectionFailedEvent(IConnector connector, Solvelia.SSLVPN.Models.Connection connection)
        {
            UnregisterConnectorEvents();
            StopTimeouter();
            
            var delayTimer = new DelayedTimer(async () => { await ExecuteConnectionGetCommand(); });
            delayTimer.Start(1);
        }

        /// <summary>
        /// Same sequence as the failure handler; either way the connection list query reports the
        /// resulting state.
        /// </summary>
        private void OnConnectionConnectedEvent(IConnector connector, Solvelia.SSLVPN.Models.Connection connection)
        {
            UnregisterConnectorEvents();
            StopTimeouter();
            
            var delayTimer = new DelayedTimer(async () => { await ExecuteConnectionGetCommand(); });
            delayTimer.Start(1);
        }

        /// <summary>
        /// Runs when no user connection is reported in time. The subscription is removed so a late
        /// report is ignored, then the job gets a TIMEOUT error and the command is updated.
        /// </summary>
        private async Task OnTimeout()
        {
            _connectionStore.UserConnectionConnecting -= OnUserConnectionConnecting;

            await SendJobError(_notifyDTO!, _jobReceivedDTO!, "TIMEOUT");
            await UpdateCloudCommandAsync(_jobReceivedDTO!);
        }

        private async Task ProcessConnectAsync(string connectionId)
        {
            var (found, connection) = SearchInSystemConnections(connectionId);
            // Both the found flag and a non-null connection are needed; otherwise the id is
            // treated as a user connection the client must start.
            if (found && connection is not null)
            {
                await PerformConnectAsync(connection);
                // The command is updated as soon as Connect returns; the state report follows
                // later from a connector event.
                await UpdateCloudCommandAsync(_jobReceivedDTO!);
            }
            else
            {
                // The subscription and timeout are set up before the pipe command is sent, so a
                // quick answer from the client is not missed.
                _connectionStore.UserConnectionConnecting += OnUserConnectionConnecting;
                StartTimeouter(OnTimeout);
                await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_USER_CONNECTION_CONNECT, PayloadTypes.STRING, connectionId);
            }
        }
        
        /// <summary>
        /// If the reported connector belongs to the target id, its events are attached to await the
        /// connect outcome; otherwise the job gets CONNECTION_START_OBJECT_NOT_FOUND. The command
        /// is updated in both cases.
        /// </summary>
        private async void OnUserConnectionConnecting(IConnector connector)
        {
            _connectionStore.UserConnectionConnecting -= OnUserConnectionConnecting;
            StopTimeouter();

            if (_connectionsId.Equals(connector.Connection.Id, StringComparison.Ordinal))
            {
                _connector = connector;
                RegisterConnectorEvents();
            }
            else
            {
                await SendJobError(_notifyDTO!, _jobReceivedDTO!, "CONNECTION_START_OBJECT_NOT_FOUND");    
            }
            await UpdateCloudCommandAsync(_jobReceivedDTO!);
        }
        
        public async Task Execute(NotifyDTO notifyDTO, JobReceivedDTO jobReceivedDTO)
        {
            var connectionStartCommandDTO = JsonConvert.DeserializeObject<ConnectionStartDTO>(jobReceivedDTO.Payload.Data.ToString() ?? string.Empty) ?? 
                                            throw new InvalidOperationException("CONNECTION_START_INVALID_ID");

            _notifyDTO = notifyDTO;
            _jobReceivedDTO = jobReceivedDTO;
            _connectionsId = connectionStartCommandDTO.ConnectionId;
            await _serviceLogger.LogInfo($"Starting connection id = {_connectionsId}");

            // With five connectors in the store, a new start throws CONNECT_LIMIT_REACHED before
            // any lookup; with four, it proceeds.
            if (_connectionStore.ConnectorList.Count() >= 5)
            {
                throw new InvalidOperationException("CONNECT_LIMIT_REACHED");
            }
            
            // An already active connection is not reconnected; the current list is reported and
            // the command updated right away.
            if (await LookForStatusAsync(_connectionsId))
            {
                await ExecuteConnectionGetCommand();
                await UpdateCloudCommandAsync(_jobReceivedDTO);
            }
            else
            {
                await ProcessConnectAsync(_connectionsId);
            }

        }

    }
}
