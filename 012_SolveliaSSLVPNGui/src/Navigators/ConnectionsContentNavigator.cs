/*
 * Swaps the home page's connections content for a new view model from the factory each time
 * Navigate runs. Unlike the parameterised variant, the factory takes no input, so the view shown
 * depends only on how the navigator was built.
 */
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.States;

using System;

namespace Solvelia.SSLVPN.Gui.Navigators
{
    internal class ConnectionsContentNavigator<TViewModel> : INavigator where TViewModel : VmBase
    {
        private readonly HomePageState _homaPageState;
        private readonly Func<TViewModel> _createConnectionContentVm;

        public ConnectionsContentNavigator(HomePageState homaPageState,
                                           Func<TViewModel> createConnectionContentVm)
        {
            _homaPageState = homaPageState;
            _createConnectionContentVm = createConnectionContentVm;
        }

        public void Navigate()
        {
            _homaPageState.ConnectionsContentVm = _createConnectionContentVm.Invoke();
        }
    }
}
