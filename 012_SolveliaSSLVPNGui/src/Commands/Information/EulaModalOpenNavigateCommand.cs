/*
 * Opens the EULA modal first and then moves through the second navigator, which the constructor
 * takes as mainNavigator and stores as _tabNavigator.
 */
using Solvelia.SSLVPN.Gui.Navigators;

namespace Solvelia.SSLVPN.Gui.Commands.Information
{
    internal class EulaModalOpenNavigateCommand : BaseCommand
    {
        private readonly INavigator _tabNavigator;
        private readonly INavigator _eulaNavigator;

        public EulaModalOpenNavigateCommand(INavigator mainNavigator, INavigator eulaNavigator)
        {
            _tabNavigator = mainNavigator;
            _eulaNavigator = eulaNavigator;
        }

        public override void Execute(object parameter)
        {
            _eulaNavigator.Navigate();
            _tabNavigator.Navigate();
        }
    }
}
