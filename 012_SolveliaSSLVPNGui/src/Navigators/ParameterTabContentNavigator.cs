using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.States;

using System;

namespace Solvelia.SSLVPN.Gui.Navigators
{
    /// <summary>
    /// Replaces the current tab content of a page state with a view model built from the
    /// navigation's parameter.
    /// </summary>
    internal class ParameterTabContentNavigator<TParameter, TViewModel, TStateBase> : IParameterNavigator<TParameter> where TViewModel : VmBase where TStateBase : StateBase
    {
        private readonly TStateBase _stateBase;
        private readonly Func<TParameter, TViewModel> _createViewModel;

        public ParameterTabContentNavigator(TStateBase stateBase, Func<TParameter, TViewModel> createViewModel)
        {
            _stateBase = stateBase;
            _createViewModel = createViewModel;
        }

        public void Navigate(TParameter parameter)
        {
            TabContentNavigator<TViewModel, TStateBase>.SetTabContent(_stateBase, _createViewModel.Invoke(parameter));
        }
    }
}
