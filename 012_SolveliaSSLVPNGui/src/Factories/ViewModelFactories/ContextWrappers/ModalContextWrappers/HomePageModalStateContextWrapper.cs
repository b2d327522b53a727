/*
 * Pairs the shared home page state with the error modal navigator for modals opened from the home
 * page.
 */
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.ModalContextWrappers
{
    internal class HomePageModalStateContextWrapper
    {
        public HomePageModalStateContextWrapper(HomePageState homePageState, INavigator openErrorModalNavigator)
        {
            HomePageState = homePageState;
            OpenErrorModalNavigator = openErrorModalNavigator;
        }

        /// <summary>
        /// A public field, so holders can reassign it; the state object itself is whatever instance
        /// the caller passed in.
        /// </summary>
        public HomePageState HomePageState;

        public INavigator OpenErrorModalNavigator;
    }
}
