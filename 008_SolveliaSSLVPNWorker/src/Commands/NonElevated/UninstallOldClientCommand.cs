/*
 * Runs OldClientUninstaller.UninstallOldClient on request and ignores the payload. It returns a
 * completed task once that call returns. Because Execute is not async, an exception from the
 * uninstaller is thrown directly by Execute rather than through the task.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Worker.Local;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("Windows")]
    internal class UninstallOldClientCommand : BasePipeCommand, IPipeCommand
    {
        private readonly OldClientUninstaller _oldClientUninstaller;

        public UninstallOldClientCommand(OldClientUninstaller oldClientUninstaller)
        {
            _oldClientUninstaller = oldClientUninstaller;
        }

        public Task Execute(PipeCommand pipeCommand)
        {
            _oldClientUninstaller.UninstallOldClient();
            return Task.CompletedTask;
        }
    }
}
