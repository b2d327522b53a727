/*
 * Holds the navigator state and home page state the main window shares with other parts of the
 * GUI.
 */
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MainWindowContextWrappers
{
    public class MainWindowStateContextWrapper
    {
        public MainWindowStateContextWrapper(NavigatorState navigatorState, HomePageState homePageState)
        {
            NavigatorState = navigatorState;
            HomePageState = homePageState;
        }

        /// <summary>
        /// These are public fields, not properties, so any holder can reassign them at any time.
        /// </summary>
        public NavigatorState NavigatorState;

        public HomePageState HomePageState;
    }
}
