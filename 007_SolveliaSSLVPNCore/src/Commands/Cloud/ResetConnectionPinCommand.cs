/*
 * Drops the saved pin of the connection whose id is the payload's text, from both the in-memory
 * connection and the registry. It then pushes the changed connection to the store.
 */
namespace Solvelia.SSLVPN.Core.Commands.Cloud;

using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Core.Stores;

internal class ResetConnectionPinCommand(IConnectionStore _connectionStore, IClientRegistryProvider _clientRegistryProvider) : PipeCommandBase
{
    protected override async Task ExecuteAsync(PipeCommand pipeCommand)
    {
        var id = pipeCommand.DataObject.Data.ToString();

        ArgumentNullException.ThrowIfNull(id, nameof(id));

        var connectionObject = _connectionStore.GetConnectionObjectById(id);

        // An unknown id throws here, before any pin is touched.
        ArgumentNullException.ThrowIfNull(connectionObject, nameof(connectionObject));

        connectionObject.Connection.Pin?.Clear();
        connectionObject.Connection.Pin = null;

        _clientRegistryProvider.DeletePin(id);

        await _connectionStore.UpdateConnectionAsync(connectionObject.Connection);
    }
}
