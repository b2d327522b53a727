using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.States;

using System;

namespace Solvelia.SSLVPN.Gui.Navigators
{
    /// <summary>
    /// Replaces the current tab content of a page state with a new instance on every navigation.
    /// </summary>
    internal class TabContentNavigator<TViewModel, TStateBase> : INavigator where TViewModel : VmBase where TStateBase : StateBase
    {
        private readonly TStateBase _stateBase;
        private readonly Func<TViewModel> _createViewModel;

        public TabContentNavigator(TStateBase stateBase, Func<TViewModel> createViewModel)
        {
            _stateBase = stateBase;
            _createViewModel = createViewModel;
        }

        public void Navigate()
        {
            SetTabContent(_stateBase, _createViewModel.Invoke());
        }

        /// <summary>
        /// Each page state with tabs holds its own tab content.
        /// </summary>
        internal static void SetTabContent(StateBase stateBase, VmBase viewModel)
        {
            switch (stateBase)
            {
                case SettingsPageState settingsPageState:
                    settingsPageState.CurrentTabContentVm = viewModel;
                    break;
                case InformationPageState informationPageState:
                    informationPageState.CurrentTabContentVm = viewModel;
                    break;
                case CloudPageState cloudPageState:
                    cloudPageState.CurrentTabContentVm = viewModel;
                    break;
                case PortableFirstStartPageState portableFirstStartPageState:
                    portableFirstStartPageState.CurrentTabContentVm = viewModel;
                    break;
                default:
                    throw new NotSupportedException($"{stateBase.GetType().Name} has no tab content");
            }
        }
    }
}
