/*
 * Reads a migrated-connection list DTO from a pipe command's payload and awaits the connection
 * store's loaded callback with the list inside it.
 */
namespace Solvelia.SSLVPN.Core.Commands.Client;

using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Core.Stores;

internal class GetMigratedConnectionsCommand(IConnectionStore _connectionStore) : PipeCommandBase
{
    protected override async Task ExecuteAsync(PipeCommand pipeCommand)
    {
        // A payload that yields no DTO throws InvalidOperationException before the store is
        // called.
        var migratedConnectionListDTO = Solvelia.SSLVPN.DataTransfere.Utilities.ReceiveHandler.Handle<MigratedConnectionListDTO>(pipeCommand.DataObject.Data)
            ?? throw new InvalidOperationException("Invalid service command object");

        await _connectionStore.OnMigratedConnectionsLoaded(migratedConnectionListDTO.MigratedConnectionList);
    }
}
