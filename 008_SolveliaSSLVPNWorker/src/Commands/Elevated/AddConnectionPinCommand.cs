/*
 * Handles an elevated pipe request that carries a connection record. The payload is decoded into a
 * ConnectionSafeDTO through DataCommandFactory, the transfer object is disposed, and the record is
 * passed to ConnectionHandler.UpdateSysConnection. CanExecute reports whether the connected pipe
 * client is elevated.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Worker.Handler;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.Elevated
{
    [SupportedOSPlatform("Windows")]
    internal class AddConnectionPinCommand : IDataCommand
    {
        private readonly ConnectionHandler _connectionHandler;
        private readonly AsyncPipeHandler _asyncPipeHander;

        public AddConnectionPinCommand(ConnectionHandler connectionHandler, AsyncPipeHandler asyncPipeHander)
        {
            _connectionHandler = connectionHandler;
            _asyncPipeHander = asyncPipeHander;
        }

        public bool CanExecute()
        {
            return _asyncPipeHander.ClientIsElevated;
        }

        public async Task Execute(DataTranfereCommand dataTransfereCommand)
        {
            // Decoding reads Data before the wrapper is disposed on the next line, so these two
            // steps must stay in this order.
            var dataCommand = DataCommandFactory.CreateReceiveCommand<ConnectionSafeDTO>(dataTransfereCommand.Data);
            dataTransfereCommand?.Dispose();

            await _connectionHandler.UpdateSysConnection(dataCommand.DataObject!);
        }
    }
}
