/*
 * Runs the local version checker's OldClientRemoval and returns a completed task. Because
 * ExecuteAsync is not async, an exception from that call is thrown straight out of ExecuteAsync
 * instead of arriving through a faulted task.
 */
using Solvelia.SSLVPN.Core;

namespace Solvelia.SSLVPN.Gui.Commands.Migration
{
    internal class MigrationUninstallCommand : BaseCommandAsync
    {
        private readonly ILocalVersionChecker _localVersionChecker;

        public MigrationUninstallCommand(ILocalVersionChecker localVersionChecker, Action<Exception> exception) : base(exception)
        {
            _localVersionChecker = localVersionChecker;
        }

        protected override Task ExecuteAsync(object parameter)
        {
            _localVersionChecker.OldClientRemoval();
            return Task.CompletedTask;
        }
    }
}
