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
    internal class MinToMaxSizeNavigator<TViewModel> : MainLayoutNavigator<TViewModel> where TViewModel : VmBase
    {
        private readonly ApplicationStore _applicationStore;

        public MinToMaxSizeNavigator(ApplicationStore applicationStore,
                                     NavigatorState navigatorState,
                                     Func<HeaderControlVm> headerControlVm,
                                     Func<LeftMenuControlVm> leftMenuVm,
                                     Func<TViewModel> createVm,
                                     Func<UpdateAvaliableControlVm> updateAvaliableControlVm)
            : base(applicationStore, navigatorState, headerControlVm, leftMenuVm, createVm, updateAvaliableControlVm)
        {
            _applicationStore = applicationStore;
        }

        public override async void Navigate()
        {
            if (_applicationStore.IsCollapsed)
            {
                await _applicationStore.SetCollapsedStateAsync(false);
                await _applicationStore.ExpandApplicationAsync();
            }

            base.Navigate();
        }
    }
}
