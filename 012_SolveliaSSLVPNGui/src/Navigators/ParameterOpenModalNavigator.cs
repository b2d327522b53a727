using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.States;

using System;

namespace Solvelia.SSLVPN.Gui.Navigators
{
    /// <summary>
    /// Shows a modal built from the navigation's parameter on the given state.
    /// </summary>
    internal class ParameterOpenModalNavigator<TParameter, TViewModel, TStateBase> : IParameterNavigator<TParameter> where TViewModel : VmBase where TStateBase : StateBase
    {
        private readonly TStateBase _stateBase;
        private readonly Func<TParameter, TViewModel> _createViewModel;

        public ParameterOpenModalNavigator(TStateBase stateBase, Func<TParameter, TViewModel> createViewModel)
        {
            _stateBase = stateBase;
            _createViewModel = createViewModel;
        }

        public void Navigate(TParameter parameter)
        {
            _stateBase.CurrentModal = _createViewModel.Invoke(parameter);
        }
    }
}
