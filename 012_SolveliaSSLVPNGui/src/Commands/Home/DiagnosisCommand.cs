using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Core;

namespace Solvelia.SSLVPN.Gui.Commands.Home;

/// <summary>
/// Sends the connection's information DTO over the pipe as a JSON diagnosis request.
/// </summary>
internal class DiagnosisCommand : BaseCommandAsync
{
    private readonly IAsyncPipeHandler _asyncPipeClient;
    private readonly Aggregates.ConnectionObject _connectionObject;

    public DiagnosisCommand(
            IAsyncPipeHandler asyncPipeClient,
            Aggregates.ConnectionObject connectionObject,
            Action<Exception> executingException)
        : base(executingException)
    {
        _asyncPipeClient = asyncPipeClient;
        _connectionObject = connectionObject;
    }

    protected override async Task ExecuteAsync(object parameter)
    {
        await _asyncPipeClient.SendPipeCommand(CommandTypes.Diagnosis, PayloadTypes.Json, _connectionObject.Connection.ToInformationDTO());
    }
}
