/*
 * Backs the cloud page by exposing the tab strip view model, the current tab content and the
 * current modal. The content and modal are read live from a shared CloudPageState, so this class
 * keeps no copies of them. Later state changes are forwarded as PropertyChanged for the matching
 * properties. Enrollment results from the app-functions handler are written into the state as a
 * success or failure message, and then the error modal is opened. Dispose disposes the open modal
 * and detaches every handler.
 */
using System;

using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Navigators;

namespace Solvelia.SSLVPN.Gui.Pages.Cloud
{
    // ------------------------------------------------------------------------
    // Cloud Page ViewModel
    // ------------------------------------------------------------------------
    internal class CloudPageVm : VmBase
    {
        /// <summary>
        /// Source of the enrollment outcome events. It is kept so the same handlers can be detached
        /// again in Dispose.
        /// </summary>
        private readonly IAppFunctionsHandler _appFunctionsHandler;
        private readonly CloudPageState _cloudPageState;

        private readonly INavigator _openErrorModalNavigator;

        /// <summary>
        /// The tab strip view model is supplied from outside, and this class never disposes it.
        /// </summary>
        public VmBase TabItemControlVm { get; }
        public VmBase CurrentTabContentVm { get => _cloudPageState.CurrentTabContentVm; }

        /// <summary>
        /// True whenever the shared state holds a modal. It is derived rather than stored, so
        /// OnCurrentModalChanged must announce it together with CurrentModalVm.
        /// </summary>
        public Boolean IsModalOpen { get => _cloudPageState.CurrentModal != null; }
        public VmBase CurrentModalVm { get => _cloudPageState.CurrentModal; }

        // ------------------------------------------------------------------------
        // Constructor
        // ------------------------------------------------------------------------
        public CloudPageVm(
            IAppFunctionsHandler appFunctionsHandler,
            CloudPageState cloudPageState,
            VmBase cloudTanControlVm,

            INavigator connectionInformationsTabNavigator,
            INavigator openErrorModalNavigator)
        {
            _appFunctionsHandler = appFunctionsHandler;

            _cloudPageState = cloudPageState;

            TabItemControlVm = cloudTanControlVm;
            _openErrorModalNavigator = openErrorModalNavigator;

            // Selects the initial tab before RegisterEvents runs, so this change does not reach
            // OnCurrentTabContentChanged. Bindings get the value when they first read
            // CurrentTabContentVm.
            connectionInformationsTabNavigator.Navigate();

            RegisterEvents();
        }

        // ------------------------------------------------------------------------
        // Event Registration Methods
        // ------------------------------------------------------------------------

        private void RegisterEvents()
        {
            _cloudPageState.CurrentTabContentChanged += OnCurrentTabContentChanged;
            _cloudPageState.CurrentModalChanged += OnCurrentModalChanged;

            _appFunctionsHandler.EnrollmentSucceed += OnEnrollmentSucceed;
            _appFunctionsHandler.EnrollmentFailed += OnEnrollmentFailed;
        }

        private void UnregisterEvents()
        {
            _cloudPageState.CurrentTabContentChanged -= OnCurrentTabContentChanged;
            _cloudPageState.CurrentModalChanged -= OnCurrentModalChanged;

            _appFunctionsHandler.EnrollmentSucceed -= OnEnrollmentSucceed;
            _appFunctionsHandler.EnrollmentFailed -= OnEnrollmentFailed;
        }

        // ------------------------------------------------------------------------
        // Event handling
        // ------------------------------------------------------------------------
        private void OnCurrentTabContentChanged()
        {
            OnPropertyChanged(nameof(CurrentTabContentVm));
        }

        private void OnCurrentModalChanged()
        {
            OnPropertyChanged(nameof(CurrentModalVm));
            // IsModalOpen depends on the same state value, so without this line bindings on it
            // would keep the old true or false.
            OnPropertyChanged(nameof(IsModalOpen));
        }

        // ------------------------------------------------------------------------
        // Event handling
        // ------------------------------------------------------------------------
        private async void OnEnrollmentFailed(EnrollmentArgs args)
        {
            // The message is stored before navigating so that the opened modal shows it. Because
            // the method is async void, an exception after the await goes to the synchronization
            // context rather than back to the event source.
            await _cloudPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, args.ErrorCode.GetErrorString());
            _openErrorModalNavigator!.Navigate();
        }

        private async void OnEnrollmentSucceed(EnrollmentArgs args)
        {
            // A successful enrollment uses the same modal, only typed ERROR_SUCCESS.
            await _cloudPageState.SetErrorAsync(ErrorTypes.ERROR_SUCCESS, args.ErrorCode.GetErrorString());
            _openErrorModalNavigator!.Navigate();
        }

        // ------------------------------------------------------------------------
        // Override Dispose method
        // ------------------------------------------------------------------------
        public override void Dispose()
        {
            // The modal is disposed while the state still refers to it. Detaching afterwards stops
            // the state and the handler from calling into this disposed instance.
            CurrentModalVm?.Dispose();
            UnregisterEvents();
            base.Dispose();
        }
    }
}
