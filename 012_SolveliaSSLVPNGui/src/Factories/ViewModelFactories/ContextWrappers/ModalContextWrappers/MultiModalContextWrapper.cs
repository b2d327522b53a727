/*
 * Gives modals used in several contexts their state, an error navigator, the connection store and
 * a cancel command in one object.
 */
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.ModalContextWrappers
{
    internal class MultiModalContextWrapper
    {
        public MultiModalContextWrapper(StateBase stateBase, INavigator openErrorModalNavigator, IConnectionStore connectionStore, CreateCommand cancelCommand)
        {
            StateBase = stateBase;
            OpenErrorModalNavigator = openErrorModalNavigator;
            ConnectionStore = connectionStore;
            CancelCommand = cancelCommand;
        }

        /// <summary>
        /// Typed as StateBase, so any state deriving from it can be passed in. A consumer needing
        /// members of a specific state must cast.
        /// </summary>
        public StateBase StateBase;

        public INavigator OpenErrorModalNavigator;

        public IConnectionStore ConnectionStore;

        public CreateCommand CancelCommand;
    }
}
