/*
 * Parameterised navigation for the home page's connections area: Navigate passes its argument to
 * the factory and puts the resulting view model into HomePageState.ConnectionsContentVm, replacing
 * whatever was shown there.
 */
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.States;

using System;

namespace Solvelia.SSLVPN.Gui.Navigators
{
    internal class ConnectionContextMenuNavigator<TParameter, TViewModel> : IParameterNavigator<TParameter> where TViewModel : VmBase
    {
        private readonly HomePageState _homePageState;
        private readonly Func<TParameter, TViewModel> _createViewModel;

        public ConnectionContextMenuNavigator(HomePageState homePageState,
                                              Func<TParameter, TViewModel> createViewModel)
        {
            _homePageState = homePageState;
            _createViewModel = createViewModel;
        }

        public void Navigate(TParameter parameter)
        {
            // A new view model is built on every call, even when the parameter is the same.
            _homePageState.ConnectionsContentVm = _createViewModel.Invoke(parameter);
        }
    }
}
