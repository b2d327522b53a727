/*
 * Navigation step that closes the modal currently shown by the given state object, by calling its
 * CloseModal when Navigate runs.
 */
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Navigators
{
    internal class CloseModalNavigator<TStateBase> : INavigator where TStateBase : StateBase
    {
        private readonly TStateBase _stateBase;

        public CloseModalNavigator(TStateBase stateBase)
        {
            _stateBase = stateBase;
        }

        public void Navigate()
        {
            _stateBase.CloseModal();
        }
    }
}
