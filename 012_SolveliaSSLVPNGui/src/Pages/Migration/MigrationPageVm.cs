/*
 * Exposes the migration wizard's current step and any open modal to a view. It reads both from a
 * shared step state and re-raises property change notifications whenever that state fires its
 * change events. The constructor calls the injected navigator before subscribing, so whatever that
 * navigation changes raises no notification from this object. Bindings then read the initial
 * values directly. Dispose unsubscribes from the shared state.
 */
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.Migration.Steps;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Pages.Migration
{
    class MigrationPageVm : VmBase
    {

        private readonly MigrationStepsControlState _migrationPageState;

        public VmBase CurrentStepControlVm => _migrationPageState.CurrentVm;

        public bool WecomeStepIsChecked => CurrentStepControlVm is MigrationWelcomeStepControlVm;
        /// <summary>
        /// The import indicator stays checked for both the regular import step and the admin import
        /// step view models.
        /// </summary>
        public bool ImportStepIsChecked => CurrentStepControlVm is MigrationImportStepControlVm || CurrentStepControlVm is MigrationImportAdminStepControlVm;
        public bool FinalStepIsChecked => CurrentStepControlVm is MigrationFinalStepControlVm;

        public VmBase? CurrentModalVm => _migrationPageState.CurrentModal;
        /// <summary>
        /// Derived from CurrentModal being non-null, so it is re-announced together with
        /// CurrentModalVm.
        /// </summary>
        public bool IsModalOpen => _migrationPageState.CurrentModal != null;

        public MigrationPageVm(MigrationStepsControlState migrationPageState, INavigator welcomeStepNavigator)
        {
            _migrationPageState = migrationPageState;

            welcomeStepNavigator.Navigate();

            RegisterEvents();
        }


        private void RegisterEvents()
        {
            _migrationPageState.CurrentVmChanged += OnCurrentVmChanged;
            _migrationPageState.CurrentModalChanged += OnCurrentModalChanged;
        }

        private void UnregisterEvents()
        {
            _migrationPageState.CurrentVmChanged -= OnCurrentVmChanged;
            _migrationPageState.CurrentModalChanged -= OnCurrentModalChanged;
        }

        private void OnCurrentVmChanged()
        {
             // The three step flags are computed from CurrentStepControlVm, so each must be
             // re-announced whenever the step changes.
             OnPropertyChanged(nameof(CurrentStepControlVm));

             OnPropertyChanged(nameof(WecomeStepIsChecked));
             OnPropertyChanged(nameof(ImportStepIsChecked));
             OnPropertyChanged(nameof(FinalStepIsChecked));
        }

        private void OnCurrentModalChanged()
        {
            OnPropertyChanged(nameof(IsModalOpen));
            OnPropertyChanged(nameof(CurrentModalVm));
        }

        public override void Dispose()
        {
            // Unsubscribing first leaves the shared state holding no handlers into this disposed
            // object.
            UnregisterEvents();
            base.Dispose();
        }
        
    }
}
