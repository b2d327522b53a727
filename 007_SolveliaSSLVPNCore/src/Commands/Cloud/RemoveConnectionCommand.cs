/*
 * Deletes a connection by the id given as the payload's text, first from the registry and then
 * from the connection store.
 */
namespace Solvelia.SSLVPN.Core.Commands.Cloud;

using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Core.Stores;

internal class RemoveConnectionCommand(IConnectionStore _connectionStore, IClientRegistryProvider _clientRegistryProvider) : PipeCommandBase
{
    protected override async Task ExecuteAsync(PipeCommand pipeCommand)
    {
        var id = pipeCommand.DataObject.Data.ToString();

        ArgumentNullException.ThrowIfNull(id, nameof(id));

        // If the registry delete throws, the store keeps the connection.
        await _clientRegistryProvider.DeleteConnection(id);

        await _connectionStore.RemoveConnectionAsync(id);
    }
}
