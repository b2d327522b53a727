/*
 * Decodes a sequence of connection information DTOs from the pipe payload and passes it to the
 * connection store's loaded notification, throwing if decoding yields null.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("Windows")]
    internal class ClientConnectionsLoadedCommand : BasePipeCommand, IPipeCommand
    {
        private readonly ConnectionStore _connectionStore;

        public ClientConnectionsLoadedCommand(ConnectionStore connectionStore)
        {
            _connectionStore = connectionStore;
        }

        public async Task Execute(PipeCommand pipeCommand)
        {
            var connectionInformationDTOs = ReceiveHandler.HandleArray<IEnumerable<ConnectionInformationDTO>>(
                pipeCommand.DataObject.Data
            );
            // The pipe command is disposed before the null check, so it is released even when the
            // method then throws; DataObject must not be read after this line.
            pipeCommand.Dispose();

            if (connectionInformationDTOs is null)
            {
                throw new InvalidOperationException("ClientConnectionsLoadedCommand");
            }

            await this._connectionStore.InvokeUserConnectionInformationsLoaded(connectionInformationDTOs);
        }
    }
}
