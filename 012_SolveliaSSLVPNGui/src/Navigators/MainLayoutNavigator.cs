using Solvelia.SSLVPN.Gui.Layouts;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Pages.Updates;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;

using System;

namespace Solvelia.SSLVPN.Gui.Navigators
{
    /// <summary>
    /// Wraps the target view model in the main layout; header, menu and page view models are
    /// created new on each navigation.
    /// </summary>
    internal class MainLayoutNavigator<TViewModel> : INavigator where TViewModel : VmBase
    {
        private readonly ApplicationStore _applicationStore;
        private readonly NavigatorState _navigatorState;
        private readonly Func<HeaderControlVm> _headerControlVm;
        private readonly Func<LeftMenuControlVm> _leftMenuVm;
        private readonly Func<TViewModel> _createVm;
        private readonly Func<UpdateAvaliableControlVm> _updateAvaliableControlVm;

        public MainLayoutNavigator(ApplicationStore applicationStore,
                                   NavigatorState navigatorState,
                                   Func<HeaderControlVm> headerControlVm,
                                   Func<LeftMenuControlVm> leftMenuVm,
                                   Func<TViewModel> createVm,
                                   Func<UpdateAvaliableControlVm> updateAvaliableControlVm)
        {
            _applicationStore = applicationStore;
            _navigatorState = navigatorState;
            _headerControlVm = headerControlVm;
            _leftMenuVm = leftMenuVm;
            _createVm = createVm;
            _updateAvaliableControlVm = updateAvaliableControlVm;
        }

        public virtual void Navigate()
        {
            _navigatorState.CurrentVm = new MainLayoutVm(_applicationStore, _headerControlVm.Invoke(), _leftMenuVm.Invoke(), _createVm.Invoke(), _updateAvaliableControlVm);
        }
    }
}
