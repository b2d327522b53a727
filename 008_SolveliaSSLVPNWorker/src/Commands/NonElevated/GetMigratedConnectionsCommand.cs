/*
 * Replies with the connections the registry provider reports as migrated.
 * IServiceRegistryProvider.GetMigratedConnections fills a MigratedConnectionListDTO, which is sent
 * as a CMD_GET_MIGRATED_CONNECTIONS reply with a CONNECTION_MIGRATED_DTO payload. CanExecute
 * returns true, so elevation is not required.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Worker.Handler;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("windows")]
    internal class GetMigratedConnectionsCommand : BasePipeCommand, IPipeCommand
    {
        private readonly IServiceRegistryProvider _serviceRegistryProvider;
        private readonly AsyncPipeHandler _asyncPipeHandler;

        public GetMigratedConnectionsCommand(IServiceRegistryProvider serviceRegistryProvider, AsyncPipeHandler asyncPipeHandler)
        {
            _serviceRegistryProvider = serviceRegistryProvider;
            _asyncPipeHandler = asyncPipeHandler;
        }

        public override bool CanExecute()
        {
            return true;
        }

        public async Task Execute(PipeCommand pipeCommand)
        {
            // The request carries nothing this command reads, so it is disposed before any work
            // and not touched afterwards.
            pipeCommand?.Dispose();

            MigratedConnectionListDTO connectionMigratedList = new()
            {
                MigratedConnectionList = _serviceRegistryProvider.GetMigratedConnections()
            };

            await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_GET_MIGRATED_CONNECTIONS, PayloadTypes.CONNECTION_MIGRATED_DTO, connectionMigratedList);
        }
    }
}
