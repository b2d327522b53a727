/*
 * Removes every system connection, one at a time, when an elevated client asks over the pipe.
 */
using System;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Stores;

namespace Solvelia.SSLVPN.Worker.Commands.Elevated;

[SupportedOSPlatform("Windows")]
internal class RemoveAllSystemConnectionCommand : BasePipeCommand, IPipeCommand
{
    private readonly AsyncPipeHandler _asyncPipeHandler;
    private readonly ConnectionHandler _connectionHandler;
    private readonly ConnectionStore _connectionStore;

    public RemoveAllSystemConnectionCommand(
        AsyncPipeHandler asyncPipeHandler,
        ConnectionHandler connectionHandler,
        ConnectionStore connectionStore
    )
    {
        _asyncPipeHandler = asyncPipeHandler;
        _connectionHandler = connectionHandler;
        _connectionStore = connectionStore;
    }

    /// <summary>
    /// Reports the command as executable only when the pipe client is elevated.
    /// </summary>
    public override bool CanExecute() => _asyncPipeHandler.ClientIsElevated;

    /// <summary>
    /// The payload is ignored and no reply is sent. Removals are awaited one after another, so an
    /// exception from one stops the loop and leaves the remaining connections in place.
    /// </summary>
    public async Task Execute(PipeCommand pipeCommand)
    {
        var connections = _connectionStore.GetSystemConnections();


        foreach (var connection in connections)
        {
            await _connectionHandler.RemoveSysConnection(connection.Id);
        }
    }
}
