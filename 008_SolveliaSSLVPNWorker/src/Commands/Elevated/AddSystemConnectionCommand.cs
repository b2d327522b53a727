/*
 * Handles an elevated request to add a system connection. The pipe payload is decoded into a
 * ConnectionSafeDTO, the incoming transfer object is disposed, and the record goes to
 * ConnectionHandler.AddSysConnection. CanExecute overrides the BasePipeCommand check and returns
 * true only when the pipe client is elevated.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Worker.Handler;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.Elevated
{
    [SupportedOSPlatform("Windows")]
    internal class AddSystemConnectionCommand : BasePipeCommand, IDataCommand
    {
        private readonly AsyncPipeHandler _asyncPipeHandler;
        private readonly ConnectionHandler _connectionHandler;

        public AddSystemConnectionCommand(
            AsyncPipeHandler asyncPipeHandler,
            ConnectionHandler connectionHandler)
        {
            _asyncPipeHandler = asyncPipeHandler;
            _connectionHandler = connectionHandler;
        }

        public override bool CanExecute()
        {
            return _asyncPipeHandler.ClientIsElevated;
        }

        public async Task Execute(DataTranfereCommand dataTransfereCommand)
        {
            var dataCommand = DataCommandFactory.CreateReceiveCommand<ConnectionSafeDTO>(dataTransfereCommand.Data);
            dataTransfereCommand?.Dispose();

            // The null-forgiving operator only silences the compiler, so a null DataObject is
            // handed on unchanged.
            await _connectionHandler.AddSysConnection(dataCommand.DataObject!);
        }
    }
}
