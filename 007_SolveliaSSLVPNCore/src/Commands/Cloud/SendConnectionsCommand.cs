/*
 * Sends the connection store's user connections back over the pipe as information DTOs, leaving
 * out system connections.
 */
namespace Solvelia.SSLVPN.Core.Commands.Cloud;

using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Core.Stores;

internal class SendConnectionsCommand(IConnectionStore _connectionStore, IAsyncPipeHandler _asyncPipeClient) : PipeCommandBase
{
    protected override async Task ExecuteAsync(PipeCommand pipeCommand)
    {
        var connections = _connectionStore.Connections.Select(connectionObject => connectionObject.Connection);

        // ToList fixes the set before sending. For example, three stored connections of which one
        // is a system connection send a list of two.
        var connectionsToSend = connections.Where(connection => connection.IsSystemConnection.Equals(false))
                                           .Select(connection => connection.ToInformationDTO()).ToList();

        await _asyncPipeClient.SendPipeCommand(CommandTypes.CMD_CONNECTIONS_LOADED, PayloadTypes.CONNECTION_USER, connectionsToSend);

        connectionsToSend.Clear();
    }
}
