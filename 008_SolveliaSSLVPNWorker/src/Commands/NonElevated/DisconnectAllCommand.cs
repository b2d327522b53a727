/*
 * Disregards its payload and has the connector service close every connection not flagged
 * pre-logon, the same call CloseAllConnetionsCommand makes.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Worker.BackgroundServices;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("Windows")]
    internal class DisconnectAllCommand : BasePipeCommand, IPipeCommand
    {
        private readonly ConnectorService _connetorService;

        public DisconnectAllCommand(ConnectorService connectorService)
        {
            _connetorService = connectorService;
        }

        public async Task Execute(PipeCommand pipeCommand)
        {
            await _connetorService.CloseAllNotPreLogonConnections();
        }
    }
}
