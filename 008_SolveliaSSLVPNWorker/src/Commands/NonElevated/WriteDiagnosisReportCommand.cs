/*
 * Has IDiagnosisHandler write its report to the file path given in the pipe payload. It completes
 * without awaiting anything or sending a reply.
 */
using Solvelia.SSLVPN.Commands;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("Windows")]
    internal class WriteDiagnosisReportCommand : BasePipeCommand, IPipeCommand
    {
        private readonly IDiagnosisHandler _diagnosisHandler;

        public WriteDiagnosisReportCommand(IDiagnosisHandler diagnosisHandler)
        {
            _diagnosisHandler = diagnosisHandler;
        }

        public Task Execute(PipeCommand pipeCommand)
        {
            // The path is the payload's string form. A null payload throws NullReferenceException
            // on ToString, so the ?? guard only applies when ToString itself returns null.
            var filePath = pipeCommand.DataObject!.Data.ToString() ?? throw new InvalidOperationException("WriteDiagnosisReportCommand");
            _diagnosisHandler.WriteReport(filePath);

            return Task.CompletedTask;
        }
    }
}
