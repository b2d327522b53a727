/*
 * Initializes IDiagnosisHandler with a connection taken from the pipe payload. The payload is
 * decoded into a ConnectionSafeDTO, the transfer object is disposed, and the DTO is converted with
 * ToConnection before being passed to Initialize.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DTOs;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("Windows")]
    internal class InitDiagnosisCommand : BasePipeCommand, IDataCommand
    {
        private readonly IDiagnosisHandler _diagnosisHandler;

        public InitDiagnosisCommand(IDiagnosisHandler diagnosisHandler)
        {
            _diagnosisHandler = diagnosisHandler;
        }

        public Task Execute(DataTranfereCommand dataTransfereCommand)
        {
            var dataCommand = DataCommandFactory.CreateReceiveCommand<ConnectionSafeDTO>(dataTransfereCommand.Data);
            dataTransfereCommand?.Dispose();

            // A null DTO, or a null result from ToConnection, throws InvalidOperationException
            // before the handler is called.
            var connection = dataCommand.DataObject?.ToConnection() ?? throw new InvalidOperationException("ConnectCommand");

            _diagnosisHandler.Initialize(connection);

            return Task.CompletedTask;
        }
    }
}
