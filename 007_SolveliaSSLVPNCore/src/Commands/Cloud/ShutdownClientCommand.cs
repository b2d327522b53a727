/*
 * Shuts down the running WPF application when the pipe command arrives.
 */
namespace Solvelia.SSLVPN.Core.Commands.Cloud;

using Solvelia.SSLVPN.Commands;

internal class ShutdownClientCommand : PipeCommandBase
{
    protected override Task ExecuteAsync(PipeCommand pipeCommand)
    {
        System.Windows.Application.Current.Shutdown();

        return Task.CompletedTask;
    }
}
