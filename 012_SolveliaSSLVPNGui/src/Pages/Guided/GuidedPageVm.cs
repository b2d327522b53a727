/*
 * View model hosting the guided wizard. It exposes the current step and modal held in
 * GuidedPageState and re-raises their change events as property notifications. It also announces
 * each newly added connection through a success modal. The constructor navigates to the welcome
 * step and then subscribes. Dispose unsubscribes, disposes the active step and modal view models,
 * and closes the modal.
 */
using System;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Pages.Guided
{
    internal class GuidedPageVm : VmBaseWithConnections
    {
        private readonly IConnectionStore _connectionStore;
        private readonly GuidedPageState _guidePageState;
        private readonly INavigator _openModalNavigator;

        public VmBase CurrentPageContentVm => _guidePageState.CurrentVm;
        public VmBase CurrentModalVm => _guidePageState.CurrentModal;
        /// <summary>
        /// True whenever any modal view model is set, whether it is an error, a success message or
        /// a collection editor.
        /// </summary>
        public bool IsModalOpen => _guidePageState.CurrentModal != null;

        public GuidedPageVm(GuidedPageState guidedPageState, IConnectionStore connectionsStore,
        INavigator welcomeStepNavigator, INavigator openModalNavigator)
            : base(connectionsStore)
        {
            _connectionStore = connectionsStore;
            _guidePageState = guidedPageState;
            _openModalNavigator = openModalNavigator;

            // Runs before the subscriptions below, so this instance handles no change event from
            // this first navigation. Bindings read CurrentPageContentVm directly.
            welcomeStepNavigator.Navigate();

            RegisterEvents();
        }

        private void RegisterEvents()
        {
            _connectionStore.ConnectionAdded += OnConnectionAdded;
            _guidePageState.CurrentVmChanged += OnCurrentVmChanged;
            _guidePageState.CurrentModalChanged += OnCurrentModalChanged;
        }

        private void UnregisterEvents()
        {
            _connectionStore.ConnectionAdded -= OnConnectionAdded;
            _guidePageState.CurrentVmChanged -= OnCurrentVmChanged;
            _guidePageState.CurrentModalChanged -= OnCurrentModalChanged;
        }

        private void OnCurrentVmChanged()
        {
            OnPropertyChanged(nameof(CurrentPageContentVm));
        }

        private void OnCurrentModalChanged()
        {
            OnPropertyChanged(nameof(CurrentModalVm));
            // IsModalOpen is derived from CurrentModal, so both must be raised together.
            OnPropertyChanged(nameof(IsModalOpen));
        }        

        private async Task OnConnectionAdded(ConnectionObject connectionObject)
        {
            // Uses the ERROR_SUCCESS type with a message built from the new connection's name,
            // shown through the same modal path as errors.
            await _guidePageState.SetErrorAsync(ErrorTypes.ERROR_SUCCESS, ErrorCode.GUIDED_CONNECTION_ADDED.GetErrorString(connectionObject.Connection.Name));
            _openModalNavigator.Navigate();
        }

        public override void Dispose()
        {
            UnregisterEvents();
            _guidePageState.CurrentVm?.Dispose();
            CurrentModalVm?.Dispose();
            _guidePageState.CloseModal();

            base.Dispose();
        }

    }
}
