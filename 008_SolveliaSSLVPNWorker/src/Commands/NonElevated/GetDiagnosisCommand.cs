/*
 * Runs a diagnosis for a connection described in the pipe payload and sends the result back. The
 * payload is decoded into a ConnectionInformationDTO, converted with ToConnection, and passed to
 * IDiagnosisHandler.GetDiagnosis. The result is returned as CMD_DIAGNOSIS_RESULT. The class
 * implements IPipeCommand directly, and its CanExecute accepts every client.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Worker.Handler;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("Windows")]
    internal class GetDiagnosisCommand : IPipeCommand
    {
        private readonly IDiagnosisHandler _diagnosisHandler;
        private readonly AsyncPipeHandler _asyncPipeHandler;

        public GetDiagnosisCommand(IDiagnosisHandler diagnosisHandler, AsyncPipeHandler asyncPipeHandler)
        {
            _diagnosisHandler = diagnosisHandler;
            _asyncPipeHandler = asyncPipeHandler;
        }

        public bool CanExecute()
        {
            return true;
        }

        public async Task Execute(PipeCommand pipeCommand)
        {
            // A payload that decodes to null throws InvalidOperationException, so no reply is sent
            // for it.
            ConnectionInformationDTO connectionInformation = ReceiveHandler.Handle<ConnectionInformationDTO>(pipeCommand.DataObject!.Data) ?? throw new InvalidOperationException("Failed convert pipe payload for diagnosis command.");

            var diagnosis = await _diagnosisHandler.GetDiagnosis(connectionInformation.ToConnection());

            // ResolvedIP on the remote server entry is cleared before sending, so the reply does
            // not carry it. The null check skips diagnoses without a remote server.
            if(diagnosis.RemoteServer != null)
            {
                diagnosis.RemoteServer.ResolvedIP = null;
            }

            await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_DIAGNOSIS_RESULT, PayloadTypes.DIAGNOSIS_RESULT, diagnosis);
        }
    }
}
