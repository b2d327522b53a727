/*
 * Container view model for the guided flow: it exposes the header and the current step view model,
 * both read from or tied to the shared GuidedStepsControlState. It raises a change notification
 * for CurrentStepControlVm whenever that state switches steps. On dispose it unsubscribes and
 * disposes the connection being built.
 */
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Pages.Guided
{
    internal class GuidedStepsControlVm : VmBase
    {
        public VmBase? HeaderControlVm => _guidedStepsHeaderControlVm;

        /// <summary>
        /// Read live from shared state, so a binding that reads it later sees the step set during
        /// construction.
        /// </summary>
        public VmBase? CurrentStepControlVm => _guidedStepsControlState.CurrentVm;
        private readonly GuidedStepsControlState _guidedStepsControlState;
        private readonly GuidedStepsHeaderControlVm _guidedStepsHeaderControlVm;

        public GuidedStepsControlVm(GuidedStepsControlState guidedStepsControlState,
            GuidedStepsHeaderControlVm guidedStepsHeaderControlVm,
            INavigator createGeneralStepControlNavigator)
        {
            _guidedStepsControlState = guidedStepsControlState;
            this._guidedStepsHeaderControlVm = guidedStepsHeaderControlVm;

            // Runs before RegisterEvents, so any CurrentVmChanged raised by this first navigation
            // is not handled here.
            createGeneralStepControlNavigator.Navigate();

            RegisterEvents();
        }

        private void RegisterEvents()
        {
            _guidedStepsControlState.CurrentVmChanged += OnCurrentVmChanged;
        }


        private void UnregisterEvents()
        {
            _guidedStepsControlState.CurrentVmChanged -= OnCurrentVmChanged;
        }

        private void OnCurrentVmChanged()
        {
            OnPropertyChanged(nameof(CurrentStepControlVm));
        }

        public override void Dispose()
        {
            UnregisterEvents();
            // Disposes the shared connection creation object, so leaving the guided flow discards
            // any half-built connection.
            _guidedStepsControlState.DisposeConnectionCreationObject();
            base.Dispose();
        }
    }
}
