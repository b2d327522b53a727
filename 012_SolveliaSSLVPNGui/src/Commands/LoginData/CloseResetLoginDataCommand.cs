/*
 * Closes the home page modal without touching stored login data and sets CanExecuteNext on the
 * interactive modal view model back to true. These are the same closing steps
 * ResetLoginDataCommand runs after its reset.
 */
using Solvelia.SSLVPN.Gui.Pages.Modals;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Commands.LoginData
{
    internal class CloseResetLoginDataCommand : BaseCommand
    {
        private readonly HomePageState _homePageState;
        private readonly InteraktiveModalVm _interaktiveModalVm;

        public CloseResetLoginDataCommand(HomePageState homePageState, InteraktiveModalVm interaktiveModalVm)
        {
            _homePageState = homePageState;
            _interaktiveModalVm = interaktiveModalVm;
        }

        public override void Execute(object parameter)
        {
            _homePageState.CloseModal();
            _interaktiveModalVm.CanExecuteNext = true;
        }
    }
}
