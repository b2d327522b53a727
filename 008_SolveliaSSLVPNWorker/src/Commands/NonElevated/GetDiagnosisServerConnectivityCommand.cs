/*
 * Starts the server connectivity check of IDiagnosisHandler on a pipe request and ignores the
 * payload.
 */
using Solvelia.SSLVPN.Commands;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("Windows")]
    internal class GetDiagnosisServerConnectivityCommand : BasePipeCommand, IPipeCommand
    {
        private readonly IDiagnosisHandler _diagnosisHandler;

        public GetDiagnosisServerConnectivityCommand(IDiagnosisHandler diagnosisHandler)
        {
            _diagnosisHandler = diagnosisHandler;
        }

        public Task Execute(PipeCommand pipeCommand)
        {
            // The call is not awaited. Execute returns a completed task as soon as
            // GetServerConnectivity returns, and the command sends no reply of its own.
            _diagnosisHandler.GetServerConnectivity();
            return Task.CompletedTask;
        }
    }
}
