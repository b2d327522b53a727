/*
 * Starts an update on a pipe request by awaiting UpdateHandler.StartUpdateAsync with the fixed
 * argument false. The payload is ignored, and CanExecute is inherited from BasePipeCommand.
 */
using Solvelia.SSLVPN.Commands;
using System.Runtime.Versioning;
using Solvelia.SSLVPN.Worker.Handler;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("Windows")]
    internal class UpdateCommand : BasePipeCommand, IPipeCommand
    {
        private readonly UpdateHandler _updateHandler;

        public UpdateCommand(UpdateHandler updateHandler)
        {
            _updateHandler = updateHandler;
        }

        public async Task Execute(PipeCommand pipeCommand)
        {
            await _updateHandler.StartUpdateAsync(false);
        }
    }
}
