/*
 * Reads a diagnosis result from a pipe command's payload and hands it to the diagnosis handler.
 * The work runs synchronously and returns a completed task.
 */
namespace Solvelia.SSLVPN.Core.Commands.Client;

using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Models;

internal class DiagnoseResultCommand(IDiagnosisHandler _diagnosisHandler) : PipeCommandBase
{
    protected override Task ExecuteAsync(PipeCommand pipeCommand)
    {
        var result = Solvelia.SSLVPN.DataTransfere.Utilities.ReceiveHandler.Handle<DiagnosisResult>(pipeCommand.DataObject.Data);

        // A null result throws, and nothing is stored.
        ArgumentNullException.ThrowIfNull(result, nameof(DiagnosisResult));

        _diagnosisHandler.SetDiagnosisResult(result);

        return Task.CompletedTask;
    }
}
