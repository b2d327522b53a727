/*
 * Starts the VPN connectivity check of IDiagnosisHandler for a list of servers taken from the pipe
 * payload. It completes without awaiting that check or replying.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("Windows")]
    internal class GetDiagnosisVPNConnectivityCommand : BasePipeCommand, IPipeCommand
    {
        private readonly IDiagnosisHandler _diagnosisHandler;

        public GetDiagnosisVPNConnectivityCommand(IDiagnosisHandler diagnosisHandler)
        {
            _diagnosisHandler = diagnosisHandler;
        }

        public Task Execute(PipeCommand pipeCommand)
        {
            // The payload's string form is decoded into a list of strings. A null decode result
            // throws InvalidOperationException before the handler is called.
            var server = ReceiveHandler.HandleList<List<string>>(pipeCommand.DataObject!.Data.ToString()!) ?? throw new InvalidOperationException(nameof(GetDiagnosisVPNConnectivityCommand));

            _diagnosisHandler.GetVPNConnectivity(server);

            return Task.CompletedTask;
        }
    }
}
