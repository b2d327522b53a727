/*
 * Reads a connection name from the payload text and asks the connector service to disconnect it,
 * passing false as the second argument.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Worker.BackgroundServices;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("Windows")]
    internal class DisconnectCommand : BasePipeCommand, IPipeCommand
    {
        private readonly ConnectorService _connectorService;

        public DisconnectCommand(ConnectorService connectorService)
        {
            _connectorService = connectorService;
        }

        public async Task Execute(PipeCommand pipeCommand)
        {
            // Throws only when ToString returns null; an empty name is still passed on.
            var connectionName = pipeCommand.DataObject.Data.ToString()
                ?? throw new InvalidOperationException("DisconnectCommand");

            await _connectorService.Disconnect(connectionName, false);
        }
    }
}
