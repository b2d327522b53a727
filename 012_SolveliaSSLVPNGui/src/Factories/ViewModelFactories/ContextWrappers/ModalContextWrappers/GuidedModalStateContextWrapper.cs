/*
 * Gives guided-mode modals the guided page state, the guided step state and a navigator for the
 * error modal in one object.
 */
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.ModalContextWrappers
{
    internal class GuidedModalStateContextWrapper
    {
        public GuidedModalStateContextWrapper(GuidedPageState guidedPageState, GuidedStepsControlState guidedStepsControlState, INavigator openModalNavigator)
        {
            GuidedPageState = guidedPageState;
            GuidedStepsControlState = guidedStepsControlState;
            // openModalNavigator is stored as OpenErrorModalNavigator, and all three fields stay
            // publicly reassignable.
            OpenErrorModalNavigator = openModalNavigator;
        }

        public GuidedPageState GuidedPageState;

        public GuidedStepsControlState GuidedStepsControlState;

        public INavigator OpenErrorModalNavigator;
    }
}
