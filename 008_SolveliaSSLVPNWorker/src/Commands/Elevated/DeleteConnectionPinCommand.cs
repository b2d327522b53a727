/*
 * Handles an elevated request that passes a connection record to ConnectionHandler.DeletePinAsync,
 * after decoding the payload into a ConnectionSafeDTO and disposing the transfer object. The class
 * implements IDataCommand directly rather than deriving from BasePipeCommand, so its CanExecute is
 * its own method and returns the client's elevation state.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Worker.Handler;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.Elevated
{
    [SupportedOSPlatform("Windows")]
    internal class DeleteConnectionPinCommand : IDataCommand
    {
        private readonly ConnectionHandler _connectionHandler;
        private readonly AsyncPipeHandler _asyncPipeHandler;

        public DeleteConnectionPinCommand(ConnectionHandler connectionHandler, AsyncPipeHandler asyncPipeHandler)
        {
            _connectionHandler = connectionHandler;
            _asyncPipeHandler = asyncPipeHandler;
        }

        public bool CanExecute()
        {
            return _asyncPipeHandler.ClientIsElevated;
        }

        public async Task Execute(DataTranfereCommand dataTransfereCommand)
        {
            var dataCommand = DataCommandFactory.CreateReceiveCommand<ConnectionSafeDTO>(dataTransfereCommand.Data);
            dataTransfereCommand?.Dispose();

            await _connectionHandler.DeletePinAsync(dataCommand.DataObject!);
        }
    }
}
