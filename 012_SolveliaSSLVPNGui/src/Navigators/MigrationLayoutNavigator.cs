using Solvelia.SSLVPN.Gui.Layouts;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.States;

using System;

namespace Solvelia.SSLVPN.Gui.Navigators
{
    /// <summary>
    /// Wraps the target view model in the migration layout with its own header.
    /// </summary>
    internal class MigrationLayoutNavigator<TViewModel> : INavigator where TViewModel : VmBase
    {
        private readonly NavigatorState _navigatorState;
        private readonly Func<MigrationHeaderControlVm> _headerControlVm;
        private readonly Func<TViewModel> _createVm;

        public MigrationLayoutNavigator(NavigatorState navigatorState,
                                        Func<MigrationHeaderControlVm> headerControlVm,
                                        Func<TViewModel> createVm)
        {
            _navigatorState = navigatorState;
            _headerControlVm = headerControlVm;
            _createVm = createVm;
        }

        public void Navigate()
        {
            _navigatorState.CurrentVm = new MigrationLayoutVm(_headerControlVm.Invoke(), _createVm.Invoke());
        }
    }
}
