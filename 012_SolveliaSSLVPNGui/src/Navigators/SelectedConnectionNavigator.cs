using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.States;

using System;

namespace Solvelia.SSLVPN.Gui.Navigators
{
    /// <summary>
    /// Replaces the home page's selected connection view model with a new instance.
    /// </summary>
    internal class SelectedConnectionNavigator<TViewModel> : INavigator where TViewModel : VmBase
    {
        private readonly HomePageState _homePageState;
        private readonly Func<TViewModel> _createViewModel;

        public SelectedConnectionNavigator(HomePageState homePageState,
                                           Func<TViewModel> createViewModel)
        {
            _homePageState = homePageState;
            _createViewModel = createViewModel;
        }

        public void Navigate()
        {
            _homePageState.SelectedConnectionVm = _createViewModel.Invoke();
        }
    }
}
