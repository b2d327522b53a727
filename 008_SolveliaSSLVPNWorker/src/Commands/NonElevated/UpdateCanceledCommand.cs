/*
 * Forwards a client's update cancellation to UpdateHandler.UpdateCanceledAsync and awaits it. The
 * payload is ignored, and CanExecute is inherited from BasePipeCommand.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Worker.Handler;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("Windows")]
    internal class UpdateCanceledCommand : BasePipeCommand, IPipeCommand
    {
        private readonly UpdateHandler _updateHandler;

        public UpdateCanceledCommand(UpdateHandler updateHandler)
        {
            _updateHandler = updateHandler;
        }

        public async Task Execute(PipeCommand pipeCommand)
        {
            await _updateHandler.UpdateCanceledAsync();
        }
    }
}
