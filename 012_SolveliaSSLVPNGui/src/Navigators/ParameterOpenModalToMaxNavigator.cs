using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;

using System;

namespace Solvelia.SSLVPN.Gui.Navigators
{
    /// <summary>
    /// Expands a collapsed window first, then shows a modal built from the navigation's parameter
    /// on the given state.
    /// </summary>
    internal class ParameterOpenModalToMaxNavigator<TParameter, TViewModel, TStateBase> : IParameterNavigator<TParameter> where TViewModel : VmBase where TStateBase : StateBase
    {
        private readonly ApplicationStore _applicationStore;
        private readonly TStateBase _stateBase;
        private readonly Func<TParameter, TViewModel> _createViewModel;

        public ParameterOpenModalToMaxNavigator(ApplicationStore applicationStore, TStateBase stateBase, Func<TParameter, TViewModel> createViewModel)
        {
            _applicationStore = applicationStore;
            _stateBase = stateBase;
            _createViewModel = createViewModel;
        }

        public async void Navigate(TParameter parameter)
        {
            if (_applicationStore.IsCollapsed)
            {
                await _applicationStore.SetCollapsedStateAsync(false);
                await _applicationStore.ExpandApplicationAsync();
            }

            _stateBase.CurrentModal = _createViewModel.Invoke(parameter);
        }
    }
}
