/*
 * Base for pipe commands: Execute runs the subclass's ExecuteAsync and then disposes the pipe
 * command, even when ExecuteAsync throws, so subclasses need not dispose it.
 */
using System.Threading.Tasks;
using Solvelia.SSLVPN.Commands;

namespace Solvelia.SSLVPN.Core.Commands;

public abstract class PipeCommandBase : IPipeCommand
{
    protected abstract Task ExecuteAsync(PipeCommand pipeCommand);

    public bool CanExecute() { return true; }

    public async Task Execute(PipeCommand pipeCommand)
    {
        try
        {
            await ExecuteAsync(pipeCommand);
        }
        finally
        {
            pipeCommand.Dispose();
        }
    }
}
