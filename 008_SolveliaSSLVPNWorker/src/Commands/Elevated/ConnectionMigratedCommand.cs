/*
 * Records that a connection was migrated. ReceiveHandler decodes the pipe payload into a
 * ConnectionMigratedDTO, the pipe command is disposed, and the connection name and import path are
 * written through IServiceRegistryProvider.ConnectionWasMigrated. CanExecute always returns true,
 * so the client's elevation is not checked.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.RegistryProviders;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.Elevated
{
    [SupportedOSPlatform("Windows")]
    internal class ConnectionMigratedCommand : BasePipeCommand, IPipeCommand
    {
        private readonly IServiceRegistryProvider _serviceRegistryProvider;

        public ConnectionMigratedCommand(IServiceRegistryProvider serviceRegistryProvider)
        {
            _serviceRegistryProvider = serviceRegistryProvider;
        }

        public override bool CanExecute()
        {
            return true;
        }

        public async Task Execute(PipeCommand pipeCommand)
        {
            var connectionMigratedDTO = ReceiveHandler.Handle<ConnectionMigratedDTO>(pipeCommand.DataObject!.Data);
            pipeCommand?.Dispose();

            // A payload that decodes to null is ignored without an error and without a registry
            // write.
            if(connectionMigratedDTO != null)
            {
                await _serviceRegistryProvider.ConnectionWasMigrated(connectionMigratedDTO.ConnectionName, connectionMigratedDTO.ImportPath);
            }
        }
    }
}
