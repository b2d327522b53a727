/*
 * Connects the stored connection whose id is the payload's text, handing the match to the
 * connection handler.
 */
namespace Solvelia.SSLVPN.Core.Commands.Cloud;

using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Core.Stores;

/// <summary>
/// Reactions to connection connect
/// </summary>
internal class ConnectConnectionCommand(IConnectionStore _connectionStore, IConnectionHandler _connectionHandler) : PipeCommandBase
{
    protected override async Task ExecuteAsync(PipeCommand pipeCommand)
    {
        var connectionId = pipeCommand.DataObject.Data.ToString();

        // The match uses exact ordinal comparison, so case must agree. First throws
        // InvalidOperationException when no entry has that id, so the connect call is never
        // reached.
        var connection = _connectionStore.Connections
            .Select(connectionObject => connectionObject.Connection)
            .First(connection => connection.Id.Equals(connectionId, StringComparison.Ordinal));

        ArgumentNullException.ThrowIfNull(connection, nameof(connection));

        await _connectionHandler.ConnectToAsync(connection);
    }
}
