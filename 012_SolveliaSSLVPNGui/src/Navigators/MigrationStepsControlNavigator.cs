using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.States;

using System;

namespace Solvelia.SSLVPN.Gui.Navigators
{
    /// <summary>
    /// Replaces the current migration step with a new instance on every navigation.
    /// </summary>
    internal class MigrationStepsControlNavigator<TViewModel> : INavigator where TViewModel : VmBase
    {
        private readonly MigrationStepsControlState _migrationStepsControlState;
        private readonly Func<TViewModel> _createViewModel;

        public MigrationStepsControlNavigator(MigrationStepsControlState migrationStepsControlState,
                                              Func<TViewModel> createViewModel)
        {
            _migrationStepsControlState = migrationStepsControlState;
            _createViewModel = createViewModel;
        }

        public void Navigate()
        {
            _migrationStepsControlState.CurrentVm = _createViewModel.Invoke();
        }
    }
}
