/*
 * Adds a system connection to the connection store, converting the received ConnectionSafeDTO to a
 * Connection first and awaiting the store.
 */
namespace Solvelia.SSLVPN.Core.Commands.Connections;

using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Core.Stores;

internal class SystemConnectionAddedCommand(IConnectionStore _connectionStore) : DataCommandBase<ConnectionSafeDTO>
{
    protected override async Task ExecuteAsync(ConnectionSafeDTO connectionSafeDTO)
    {
        await _connectionStore.AddConnectionAsync(connectionSafeDTO.ToConnection());
    }
}
