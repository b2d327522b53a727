/*
 * Ignores its payload and asks the connector service to close all connections that are not
 * pre-logon connections.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Worker.BackgroundServices;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("Windows")]
    internal class CloseAllConnetionsCommand : BasePipeCommand, IPipeCommand
    {
        private readonly ConnectorService _connectorService;

        public CloseAllConnetionsCommand(ConnectorService connectorService)
        {
            _connectorService = connectorService;
        }

        public async Task Execute(PipeCommand pipeCommand)
        {
            await _connectorService.CloseAllNotPreLogonConnections();
        }
    }
}
