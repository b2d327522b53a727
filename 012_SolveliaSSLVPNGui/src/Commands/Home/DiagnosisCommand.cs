/*
 * Asks the pipe handler to send a diagnosis request for one connection, which is fixed when the
 * command is built. The connection is converted to its information DTO and sent as a payload
 * tagged CONNECTION_DTO, and nothing is read back from the call here.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Core;
using Aggregates = Solvelia.SSLVPN.Core.Aggregates;

namespace Solvelia.SSLVPN.Gui.Commands.Home;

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
        await _asyncPipeClient.SendPipeCommand(CommandTypes.CMD_GET_DIAGNOSIS, PayloadTypes.CONNECTION_DTO, _connectionObject.Connection.ToInformationDTO());
    }
}
