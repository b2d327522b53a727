/*
 * Header view model that marks which guided step is active. Each flag is a type test of the
 * current step view model from GuidedStepsControlState, and several flags cover both the SSL VPN
 * and Wg variants of a step. SummaryStep matches only SslVpnSummaryStepControlVm. A step change
 * can clear one flag and set another, so the handler raises notifications for all five.
 */
using Solvelia.SSLVPN.Gui.Pages.Guided.CertificatesStep;
using Solvelia.SSLVPN.Gui.Pages.Guided.OptionsStep;
using Solvelia.SSLVPN.Gui.Pages.Guided.RemoteHostsStep;
using Solvelia.SSLVPN.Gui.Pages.Guided.SummaryStep;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Pages.Guided
{
    internal class GuidedStepsHeaderControlVm : VmBase
    {
        private readonly GuidedStepsControlState _guidedStepsControlState;

        /// <summary>
        /// Computed on every read, so the flags never cache a stale step.
        /// </summary>
        private VmBase? CurrentStepControlVm => _guidedStepsControlState.CurrentVm;

        public bool GeneralStepIsChecked => CurrentStepControlVm is GeneralStepControlVm;

        public bool RemoteHostsStep => CurrentStepControlVm is RemoteHostsStepControlVm
                                       or WgRemoteHostsStepControlVm;

        public bool CertificatesStep => CurrentStepControlVm is SslVpnCertificatesStepControlVm
                                        or WgCertificateStepControlVm;

        public bool OptionsStep => CurrentStepControlVm is SslVpnOptionsStepControlVm or WgOptionsStepControlVm;

        public bool SummaryStep => CurrentStepControlVm is SslVpnSummaryStepControlVm;

        public GuidedStepsHeaderControlVm(GuidedStepsControlState guidedStepsControlState)
        {
            _guidedStepsControlState = guidedStepsControlState;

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
            OnPropertyChanged(nameof(GeneralStepIsChecked));
            OnPropertyChanged(nameof(RemoteHostsStep));
            OnPropertyChanged(nameof(CertificatesStep));
            OnPropertyChanged(nameof(OptionsStep));
            OnPropertyChanged(nameof(SummaryStep));
        }

        public override void Dispose()
        {
            UnregisterEvents();
            base.Dispose();
        }
    }
}
