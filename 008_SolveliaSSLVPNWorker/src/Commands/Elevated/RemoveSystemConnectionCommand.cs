/*
 * Removes the single system connection whose id arrives as the pipe payload, for elevated clients
 * only.
 */
using System;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Worker.Handler;

namespace Solvelia.SSLVPN.Worker.Commands.Elevated;

[SupportedOSPlatform("Windows")]
internal class RemoveSystemConnectionCommand : BasePipeCommand, IPipeCommand
{
    private readonly AsyncPipeHandler _asyncPipeHandler;
    private readonly ConnectionHandler _connectionHandler;

    public RemoveSystemConnectionCommand(
        AsyncPipeHandler asyncPipeHandler,
        ConnectionHandler connectionHandler
    )
    {
        _asyncPipeHandler = asyncPipeHandler;
        _connectionHandler = connectionHandler;
    }

    public override bool CanExecute() => _asyncPipeHandler.ClientIsElevated;

    /// <summary>
    /// The id is the payload's ToString text; a null result throws, and no reply is sent over the
    /// pipe either way.
    /// </summary>
    public async Task Execute(PipeCommand pipeCommand)
    {
        var connectionId =
            pipeCommand.DataObject.Data.ToString()
            ?? throw new InvalidOperationException("DeleteSystemUserCredentialsCommand");

        await _connectionHandler.RemoveSysConnection(connectionId);
    }
}
