/*
 * Runs the exclude-IPs modal view model's AddToCollectionAsync each time the command executes, and
 * passes the exception callback unchanged to BaseCommandAsync.
 */
using Solvelia.SSLVPN.Gui.Pages.Home;

namespace Solvelia.SSLVPN.Gui.Commands.Home
{
    internal class AddExcludedIPCommand: BaseCommandAsync
    {
        private readonly ExcludeIPsModalControlVm _excludeIPModalControlVm;

        public AddExcludedIPCommand(ExcludeIPsModalControlVm excludeIpsModalControlVm, Action<Exception> executingException) : base(executingException)
        {
            _excludeIPModalControlVm = excludeIpsModalControlVm;
        }

        protected override async Task ExecuteAsync(object parameter)
        {
            await _excludeIPModalControlVm.AddToCollectionAsync();
        }
    }
}
