/*
 * Decodes a client response from the pipe payload and stores it as the cloud store's last
 * response; it implements CanExecute itself instead of inheriting BasePipeCommand.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.Models.Responses;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    internal class ClientResponseCommand : IPipeCommand
    {
        private readonly CloudStore _cloudStore;

        public ClientResponseCommand(CloudStore cloudStore)
        {
            _cloudStore = cloudStore;
        }

        public bool CanExecute()
        {
            return true;
        }

        public async Task Execute(PipeCommand pipeCommand)
        {
            var clientResponse = ReceiveHandler.Handle<ClientResponse>(pipeCommand.DataObject.Data)
                ?? throw new InvalidOperationException("Invalid client response object");

            await _cloudStore.SetLastClientResponse(clientResponse);
            // Disposal comes after the store update here, so any code added between the two steps
            // can still read the payload.
            pipeCommand.Dispose();
        }
    }
}
