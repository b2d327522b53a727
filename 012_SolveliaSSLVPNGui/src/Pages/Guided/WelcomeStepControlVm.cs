/*
 * Welcome step view model whose only action, NextCommand, comes from the injected factory that
 * navigates to the general step.
 */
using System.Windows.Input;
using Solvelia.SSLVPN.Gui.Delegates;

namespace Solvelia.SSLVPN.Gui.Pages.Guided
{
    internal class WelcomeStepControlVm : VmBase
    {
        public ICommand NextCommand { get; }

        public WelcomeStepControlVm(CreateCommand generalStepNavigateCommand)
        {
            NextCommand = generalStepNavigateCommand.Invoke();
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
