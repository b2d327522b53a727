/*
 * Runs a diagnosis for the connection held by the shared ConnectionObject and hands the result
 * back to the same diagnosis handler. The handler is initialized with that connection before the
 * diagnosis is requested.
 */
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Commands.Portable;

internal class PortableDiagnosisCommand : BaseCommandAsync
{
    private readonly IDiagnosisHandler _clientDiagnosisHandler;
    private readonly ConnectionObject _connectionObject;

    public PortableDiagnosisCommand(
        IDiagnosisHandler clientDiagnosisHandler,
        ConnectionObject connectionObject,
        Action<Exception> executingException) : base(executingException)
    {
        _clientDiagnosisHandler = clientDiagnosisHandler;
        _connectionObject = connectionObject;
    }

    protected override async Task ExecuteAsync(object parameter)
    {
        _clientDiagnosisHandler.Initialize(_connectionObject.Connection);
        var diagnosisResult = await _clientDiagnosisHandler.GetDiagnosis(_connectionObject.Connection);
        // The resolved IP is cleared before the result is stored, so readers of the stored result
        // see no resolved address. Results without remote server data are stored unchanged.
        if (diagnosisResult.RemoteServer != null)
            diagnosisResult.RemoteServer.ResolvedIP = null;
        _clientDiagnosisHandler.SetDiagnosisResult(diagnosisResult);
    }
}
