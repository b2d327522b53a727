/*
 * Exposes the information page's current tab content and current modal, both held in a shared
 * InformationPageState, and derives which tab button appears checked. The constructor builds the
 * two tab commands from injected factories. It then navigates to the information tab before
 * subscribing to the state's events, so the events from that first navigation do not reach this
 * instance. Bindings read the state directly when they first query the properties. Later tab and
 * modal changes are forwarded as PropertyChanged for every dependent property. Dispose disposes
 * any open modal, closes it in the state, and unsubscribes.
 */
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Pages.Information.Tabs;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Navigators;
using System.Windows.Input;

namespace Solvelia.SSLVPN.Gui.Pages.Information
{
    internal class InformationPageVm : VmBase
    {
        /*** public interface methods *********************************************/
        /**************************************************************************/
        private readonly InformationPageState _informationPageState;

        /* Shared VM Content */
        public VmBase? CurrentTabContentVm => _informationPageState.CurrentTabContentVm;

        /* Tabs */
        public bool InformationTabIsChecked => CurrentTabContentVm is InformationTabControlVm;
        /// <summary>
        /// The licenses tab stays checked while a single license view is open, because that view is
        /// also a licenses-tab content.
        /// </summary>
        public bool LicensesTabIsChecked => CurrentTabContentVm is LicensesTabControlVm || CurrentTabContentVm is LicenseViewControlVm;

        /* Tab commands */
        public ICommand NavigateInformationTabCommand { get; }
        public ICommand NavigateLicensesTabCommand { get; }

        /* Modal */
        public VmBase? CurrentModalVm => _informationPageState.CurrentModal;
        /// <summary>
        /// Derived from the state rather than stored, so it is refreshed together with
        /// CurrentModalVm.
        /// </summary>
        public bool IsModalOpen => _informationPageState.CurrentModal != null;


        /*** Constructors *********************************************************/
        /**************************************************************************/
        public InformationPageVm(InformationPageState informationPageState, CreateCommand navigateInformationTabCommand, CreateCommand navigateLicensesTabCommand, INavigator navigateInformationTabNavigator)
        {
            _informationPageState = informationPageState;

            NavigateInformationTabCommand = navigateInformationTabCommand.Invoke();
            NavigateLicensesTabCommand = navigateLicensesTabCommand.Invoke();

            // Sets the initial tab through the shared state. This call comes before
            // RegisterEvents.
            navigateInformationTabNavigator.Navigate();
            RegisterEvents();
        }

        /*** public management methods (Events) ***********************************/
        /**************************************************************************/
        public void RegisterEvents()
        {
            _informationPageState.CurrentTabContentChanged += OnCurrentTabContentChanged;
            _informationPageState.CurrentModalChanged += OnCurrentModalChanged;
        }

        private void OnCurrentModalChanged()
        {
            OnPropertyChanged(nameof(CurrentModalVm));
            OnPropertyChanged(nameof(IsModalOpen));
        }

        public void UnregisterEvents()
        {
            _informationPageState.CurrentTabContentChanged -= OnCurrentTabContentChanged;
            _informationPageState.CurrentModalChanged -= OnCurrentModalChanged;
        }

        private void OnCurrentTabContentChanged()
        {
            OnPropertyChanged(nameof(CurrentTabContentVm));
            OnPropertyChanged(nameof(InformationTabIsChecked));
            OnPropertyChanged(nameof(LicensesTabIsChecked));
        }

        /*** public override methods **********************************************/
        /**************************************************************************/
        public override void Dispose()
        {
            // Disposes the modal before CloseModal runs, because after closing CurrentModalVm
            // would no longer reach it.
            CurrentModalVm?.Dispose();
            _informationPageState.CloseModal();
            // Unsubscribing keeps the shared state from calling back into this disposed instance.
            UnregisterEvents();
            base.Dispose();
        }
    }
}
