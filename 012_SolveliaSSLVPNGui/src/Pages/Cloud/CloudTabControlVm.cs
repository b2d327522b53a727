/*
 * Drives the cloud tab strip. Each tab's checked flag is computed by testing the runtime type of
 * the current tab content held in the shared CloudPageState, so the selection lives only in that
 * state. The three navigation commands are built once from injected factory delegates, and the
 * connection store goes to the base class. When the state reports a tab change, the checked flags
 * are re-announced so bindings read them again. Dispose detaches from the state and also closes
 * any modal the cloud page state has open.
 */
using System;
using System.Windows.Input;

using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Pages.Cloud.CloudTabs;

namespace Solvelia.SSLVPN.Gui.Pages.Cloud
{
    // ------------------------------------------------------------------------
    // Cloud Tab ViewModel
    // ------------------------------------------------------------------------
    internal class CloudTabControlVm : VmBaseWithConnections
    {
        private readonly CloudPageState _cloudPageState;

        /// <summary>
        /// A null current content, or one of any other type, leaves all three flags false because
        /// the is test fails.
        /// </summary>
        public Boolean ConnectionInformationsTabIsChecked => _cloudPageState.CurrentTabContentVm is GenenralTabControlVm;
        public Boolean EnrollmentInformationsTabIsChecked => _cloudPageState.CurrentTabContentVm is EnrollmentTabControlVm;
        public Boolean ASCTabIsChecked => _cloudPageState.CurrentTabContentVm is ASCTabControlVm;

        /// <summary>
        /// ASCConnectionsCount comes from the base class. The tab is visible only above zero: a
        /// count of 0 hides it and a count of 1 shows it.
        /// </summary>
        public Boolean ASCTabIsVisible => ASCConnectionsCount > 0;

        public ICommand NavigateConnectionInformationsTabCommand { get; }
        public ICommand NavigateEnrollmentInformationsTabCommand { get; }
        public ICommand NavigateASCTabCommand { get; }

        // ------------------------------------------------------------------------
        // Constructor
        // ------------------------------------------------------------------------
        public CloudTabControlVm(
            CloudPageState cloudPageState,
            IConnectionStore connectionsStore,
            CreateCommand createNavigateConnectionInformationTabCommand,
            CreateCommand createNavigateEnrollmentInformationTabCommand,
            CreateCommand createNavigateASCTabCommand) : base(connectionsStore)
        {
            _cloudPageState = cloudPageState;

            // Each factory is invoked exactly once, so these command instances stay fixed for the
            // life of this view model.
            NavigateConnectionInformationsTabCommand = createNavigateConnectionInformationTabCommand();
            NavigateEnrollmentInformationsTabCommand = createNavigateEnrollmentInformationTabCommand();
            NavigateASCTabCommand = createNavigateASCTabCommand();
            
            RegisterEvents();
        }

        // ------------------------------------------------------------------------
        // Event Registration Methods
        // ------------------------------------------------------------------------
        private void RegisterEvents()
        {
            // Subscribing to the shared state is what keeps the checked flags current, because the
            // flags hold no state of their own.
            _cloudPageState.CurrentTabContentChanged += OnCurrentTabContentChanged;
        }

        private void UnregisterEvents()
        {
            _cloudPageState.CurrentTabContentChanged -= OnCurrentTabContentChanged;
        }

        // ------------------------------------------------------------------------
        // Event handling
        // ------------------------------------------------------------------------
        private void OnCurrentTabContentChanged()
        {
            OnPropertyChanged(nameof(ConnectionInformationsTabIsChecked));
            OnPropertyChanged(nameof(EnrollmentInformationsTabIsChecked));
        }

        // ------------------------------------------------------------------------
        // Override Dispose method
        // ------------------------------------------------------------------------
        public override void Dispose()
        {
            UnregisterEvents();
            // Tearing down the tab strip also dismisses any modal on the cloud page state. This
            // happens after detaching and before the base class runs its own Dispose.
            _cloudPageState.CloseModal();
            base.Dispose();
        }
    }
}
