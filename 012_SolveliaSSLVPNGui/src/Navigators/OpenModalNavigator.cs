using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.States;

using System;

namespace Solvelia.SSLVPN.Gui.Navigators
{
    /// <summary>
    /// Shows a newly created modal on the given state; the previous modal is disposed.
    /// </summary>
    internal class OpenModalNavigator<TViewModel, TStateBase> : INavigator where TViewModel : VmBase where TStateBase : StateBase
    {
        private readonly TStateBase _stateBase;
        private readonly Func<TViewModel> _createViewModel;

        public OpenModalNavigator(TStateBase stateBase, Func<TViewModel> createViewModel)
        {
            _stateBase = stateBase;
            _createViewModel = createViewModel;
        }

        public void Navigate()
        {
            _stateBase.CurrentModal = _createViewModel.Invoke();
        }
    }
}
