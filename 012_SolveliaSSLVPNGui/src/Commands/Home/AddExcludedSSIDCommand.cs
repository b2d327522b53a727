/*
 * Runs the exclude-SSID modal view model's AddToCollectionAsync each time the command executes,
 * and passes the exception callback unchanged to BaseCommandAsync.
 */
using Solvelia.SSLVPN.Gui.Pages.Home;

namespace Solvelia.SSLVPN.Gui.Commands.Home
{
    internal class AddExcludedSSIDCommand: BaseCommandAsync
    {
        private readonly ExcludeSSIDModalControlVm _excludeSSIDModalControlVm;

        public AddExcludedSSIDCommand(ExcludeSSIDModalControlVm excludeSSIDModalControlVm, Action<Exception> executingException) : base(executingException)
        {
            _excludeSSIDModalControlVm = excludeSSIDModalControlVm;
        }

        protected override async Task ExecuteAsync(object parameter)
        {
            await _excludeSSIDModalControlVm.AddToCollectionAsync();
        }
    }
}
