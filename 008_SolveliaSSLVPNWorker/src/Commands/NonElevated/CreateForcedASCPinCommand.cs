/*
 * Decodes a connection DTO from the transfer payload and passes it to the connection handler's
 * UpdateSysConnection.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Worker.Handler;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("Windows")]
    internal class CreateForcedASCPinCommand : BasePipeCommand, IDataCommand
    {
        private readonly ConnectionHandler _connectionHandler;

        public CreateForcedASCPinCommand(ConnectionHandler connectionHandler)
        {
            _connectionHandler = connectionHandler;
        }

        public async Task Execute(DataTranfereCommand dataTransfereCommand)
        {
            var dataCommand = DataCommandFactory.CreateReceiveCommand<ConnectionSafeDTO>(
                dataTransfereCommand.Data
            );
            dataTransfereCommand?.Dispose();

            // DataObject has no null check here, so whatever the decode produced, null included,
            // goes straight to the handler.
            await _connectionHandler.UpdateSysConnection(
                dataCommand.DataObject!
            );
        }
    }
}
