/*
 * Sets the guided page state's current view model to a new instance from the factory whenever
 * Navigate runs, so the guided page shows the view this navigator was built for.
 */
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.States;
using System;

namespace Solvelia.SSLVPN.Gui.Navigators
{
    internal class GuidedPageContentNavigator<TViewModel> : INavigator where TViewModel : VmBase
    {
        private readonly GuidedPageState _guidedPageState;
        private readonly Func<TViewModel> _createViewModel;

        public GuidedPageContentNavigator(GuidedPageState guidedPageState,
                                          Func<TViewModel> createViewModel)
        {
            _guidedPageState = guidedPageState;
            _createViewModel = createViewModel;
        }

        public void Navigate()
        {
            _guidedPageState.CurrentVm = _createViewModel.Invoke();
        }
    }
}
