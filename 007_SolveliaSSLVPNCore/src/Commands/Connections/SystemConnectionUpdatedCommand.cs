/*
 * Converts the received ConnectionSafeDTO to a Connection and passes it to the connection store's
 * update, awaiting it.
 */
namespace Solvelia.SSLVPN.Core.Commands.Connections;

using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Core.Stores;

internal class SystemConnectionUpdatedCommand(IConnectionStore _connectionStore) : DataCommandBase<ConnectionSafeDTO>
{
    protected override async Task ExecuteAsync(ConnectionSafeDTO connectionSafeDTO)
    {
        await _connectionStore.UpdateConnectionAsync(connectionSafeDTO.ToConnection());
    }
}
