/*
 * Removes from the connection store the connection whose id is the payload's text, awaiting the
 * store.
 */
namespace Solvelia.SSLVPN.Core.Commands.Connections;

using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Core.Stores;

internal class SystemConnectionRemovedCommand(IConnectionStore _connectionStore) : PipeCommandBase
{
    protected override async Task ExecuteAsync(PipeCommand pipeCommand)
    {
        var id = pipeCommand.DataObject.Data.ToString();

        ArgumentNullException.ThrowIfNull(id, nameof(id));

        await _connectionStore.RemoveConnectionAsync(id);
    }
}
