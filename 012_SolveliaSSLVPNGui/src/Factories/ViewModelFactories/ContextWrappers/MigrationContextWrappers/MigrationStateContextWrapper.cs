/*
 * Pairs the shared migration step state with a navigator stored for opening the error modal.
 */
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MigrationContextWrappers
{
    internal class MigrationStateContextWrapper
    {
        public MigrationStateContextWrapper(MigrationStepsControlState migrationStepsControlState, INavigator openModalNavigator)
        {
            MigrationStepsControlState = migrationStepsControlState;
            // The parameter openModalNavigator is stored under the more specific name
            // OpenErrorModalNavigator.
            OpenErrorModalNavigator = openModalNavigator;
        }

        public MigrationStepsControlState MigrationStepsControlState;

        public INavigator OpenErrorModalNavigator;
    }
}
