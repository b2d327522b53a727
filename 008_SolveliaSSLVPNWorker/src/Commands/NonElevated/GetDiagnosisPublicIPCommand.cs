/*
 * Triggers IDiagnosisHandler.GetPublicIP on a pipe request and awaits it. The payload is ignored,
 * and the command sends nothing back itself.
 */
using Solvelia.SSLVPN.Commands;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("Windows")]
    internal class GetDiagnosisPublicIPCommand : BasePipeCommand, IPipeCommand
    {
        private readonly IDiagnosisHandler _diagnosisHandler;

        public GetDiagnosisPublicIPCommand(IDiagnosisHandler diagnosisHandler)
        {
            _diagnosisHandler = diagnosisHandler;
        }

        public async Task Execute(PipeCommand pipeCommand)
        {
            await _diagnosisHandler.GetPublicIP();
        }
    }
}
