using Solvelia.SSLVPN.Gui.Layouts;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Pages.Updates;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;

using System;

namespace Solvelia.SSLVPN.Gui.Navigators
{
    /// <summary>
    /// Shows the target view model in the main layout, leaving the collapsed window first, so a
    /// modal opened next on the page's state is seen at full size.
    /// </summary>
    internal class MinToMaxSizeNavigator<TViewModel> : INavigator where TViewModel : VmBase
    {
        private readonly ApplicationStore _applicationStore;
        private readonly NavigatorState _navigatorState;
        private readonly Func<HeaderControlVm> _headerControlVm;
        private readonly Func<LeftMenuControlVm> _leftMenuVm;
        private readonly Func<TViewModel> _createVm;
        private readonly Func<UpdateAvaliableControlVm> _updateAvaliableControlVm;

        public MinToMaxSizeNavigator(ApplicationStore applicationStore,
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

        public async void Navigate()
        {
            if (_applicationStore.IsCollapsed)
            {
                await _applicationStore.SetCollapsedStateAsync(false);
                await _applicationStore.ExpandApplicationAsync();
            }

            _navigatorState.CurrentVm = new MainLayoutVm(_applicationStore, _headerControlVm.Invoke(), _leftMenuVm.Invoke(), _createVm.Invoke(), _updateAvaliableControlVm);
        }
    }
}
