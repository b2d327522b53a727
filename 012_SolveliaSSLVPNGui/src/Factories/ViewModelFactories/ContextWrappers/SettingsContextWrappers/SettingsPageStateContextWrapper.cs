/*
 * Pairs the settings page state with the navigator used to open the error modal from settings
 * tabs.
 */
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.SettingsContextWrappers
{
    internal class SettingsPageStateContextWrapper
    {
        public SettingsPageStateContextWrapper(SettingsPageState settingsPageState, INavigator openErrorModalNavigator)
        {
            SettingsPageState = settingsPageState;
            // Both fields are public and writable, so the wrapper does not guarantee these
            // references stay fixed.
            OpenErrorModalNavigator = openErrorModalNavigator;
        }

        public SettingsPageState SettingsPageState;

        public INavigator OpenErrorModalNavigator;
    }
}
