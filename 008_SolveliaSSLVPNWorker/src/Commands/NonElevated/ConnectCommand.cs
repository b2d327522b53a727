/*
 * Decodes a connection DTO and converts it to a connection. It then takes a free connector slot,
 * creates a connector for the connection and connects through it. For user connections it finally
 * notifies the connection store. The transfer command and the decoded command are disposed as soon
 * as their data has been taken.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Worker.BackgroundServices;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("Windows")]
    internal class ConnectCommand : BasePipeCommand, IDataCommand
    {
        private readonly ConnectionStore _connectionStore;
        private readonly ConnectorService _connectorService;

        public ConnectCommand(ConnectionStore connectionStore, ConnectorService connectorService)
        {
            _connectionStore = connectionStore;
            _connectorService = connectorService;
        }

        public async Task Execute(DataTranfereCommand dataTransfereCommand)
        {
            var dataCommand = DataCommandFactory.CreateReceiveCommand<ConnectionSafeDTO>(
                dataTransfereCommand.Data
            );
            dataTransfereCommand?.Dispose();

            // Counts as a user connection only when IsSystemConnection equals Boolean.FalseString;
            // a null DataObject gives false.
            var isUserConnection = dataCommand.DataObject?.IsSystemConnection.Equals(Boolean.FalseString) ?? false;
            var connection = dataCommand.DataObject?.ToConnection()
                ?? throw new InvalidOperationException("ConnectCommand");
            dataCommand?.Dispose();

            int freeConnector = _connectorService.FindFreeConnector();
            var connector = _connectorService.CreateConnector(freeConnector, connection);

            // Connect is awaited before the store notification, so listeners are told only after
            // the connect call has returned.
            await _connectorService.Connect(connection, connector);

            if (isUserConnection)
            {
                await _connectionStore.InvokeUserConnectionConnecting(connector);
            }
        }
    }
}
