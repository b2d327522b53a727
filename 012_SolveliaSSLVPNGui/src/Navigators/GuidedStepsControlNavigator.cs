/*
 * Each Navigate call builds a new view model through the factory and assigns it to
 * GuidedStepsControlState.CurrentVm, replacing the previous one, which this navigator does not
 * dispose.
 */
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.States;

using System;

namespace Solvelia.SSLVPN.Gui.Navigators
{
    internal class GuidedStepsControlNavigator<TViewModel> : INavigator where TViewModel : VmBase
    {
        private readonly GuidedStepsControlState _guidedStepsControlState;
        private readonly Func<TViewModel> _createViewModel;

        public GuidedStepsControlNavigator(GuidedStepsControlState guidedStepsControlState,
                                           Func<TViewModel> createViewModel)
        {
            _guidedStepsControlState = guidedStepsControlState;
            _createViewModel = createViewModel;
        }

        public void Navigate()
        {
            _guidedStepsControlState.CurrentVm = _createViewModel.Invoke();
        }
    }
}
