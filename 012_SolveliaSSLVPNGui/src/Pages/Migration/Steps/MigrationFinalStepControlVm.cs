/*
 * Drives the last migration step: it runs the uninstall and finalize commands supplied by a
 * command wrapper and turns the old client's uninstall events into bindable properties. The local
 * version checker raises progress, completed and failed events. Each handler updates
 * _isUninstalling, UninstallText and UninstallContent, then announces every dependent property
 * together. Both commands receive the shared MigrationStepsControlState, and their exceptions go
 * to ExceptionCallback, which stores the error there before opening the error modal. The
 * constructor attaches the event handlers, and Dispose detaches them.
 */
using System;
using System.Windows.Input;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MigrationContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Pages.Migration.Steps
{
    internal class MigrationFinalStepControlVm : VmBase
    {
        #region Private Member
        private readonly ILocalVersionChecker _localVersionChecker;
        private readonly MigrationStepsControlState _migrationStepsControlState;
        private readonly INavigator _openModalNavigator;
        /// <summary>
        /// Becomes true at the first progress event and false again on a completed or failed event;
        /// every navigation-related flag below is derived from it.
        /// </summary>
        private bool _isUninstalling;
        #endregion

        #region Public Member

        public string UninstallText { get; private set; } = string.Empty;

        public bool IsUninstallInProgress => _isUninstalling;
        /// <summary>
        /// Queries the checker again on every read. The install button is enabled only while no
        /// uninstall is running and the checker still reports an old client as installed.
        /// </summary>
        public bool IsInstallButtonEnabled => AreNavigationButtonsEnabled && _localVersionChecker.IsOldClientInstalled(out _);

        public bool AreNavigationButtonsEnabled => !_isUninstalling;

        public UninstallationType UninstallContent { get; private set; } = UninstallationType.Uninstalling;
        #endregion

        #region Public Commands

        public ICommand UninstallCommand { get; }
        public ICommand FinalizeCommand { get; }
        public ICommand BackCommand { get; }

        #endregion

        #region Constructor

        public MigrationFinalStepControlVm(
            ILocalVersionChecker localVersionChecker,
            MigrationStateContextWrapper migrationStateContextWrapper,
            MigrationFinalStepCommandContextWrapper migrationFinalStepCommandContextWrapper)
        {
            _localVersionChecker = localVersionChecker;
            _migrationStepsControlState = migrationStateContextWrapper.MigrationStepsControlState;
            _openModalNavigator = migrationStateContextWrapper.OpenErrorModalNavigator;

            // Both commands share the same step state and report exceptions through
            // ExceptionCallback rather than throwing into the view.
            UninstallCommand = migrationFinalStepCommandContextWrapper.MigrationUninstallCommand(migrationStateContextWrapper.MigrationStepsControlState, ExceptionCallback);
            FinalizeCommand = migrationFinalStepCommandContextWrapper.MigrationFinalizeCommand(migrationStateContextWrapper.MigrationStepsControlState, ExceptionCallback);

            // The back target is chosen once, at construction, from IsAdmin: admins return to the
            // admin import step and everyone else to the regular import step.
            BackCommand = IsAdmin
                ? migrationFinalStepCommandContextWrapper.NavigateMigrationAdminImportStepCommand()
                : migrationFinalStepCommandContextWrapper.NavigateMigrationImportStepCommand();

            RegisterEvents();
        }

        #endregion

        #region Private Methods

        private void RegisterEvents()
        {
            _localVersionChecker.UninstallationProgressEvent += OnUninstallationProgress;
            _localVersionChecker.UninstallationCompletedEvent += OnUninstallationCompleted;
            _localVersionChecker.UninstallationFailedEvent += OnUninstallationFailed;
        }

        private void UnregisterEvents()
        {
            _localVersionChecker.UninstallationProgressEvent -= OnUninstallationProgress;
            _localVersionChecker.UninstallationCompletedEvent -= OnUninstallationCompleted;
            _localVersionChecker.UninstallationFailedEvent -= OnUninstallationFailed;
        }

        private async void ExceptionCallback(Exception exception)
        {
            // Awaited so the error type and message are in the shared state before the modal opens
            // and reads them.
            await _migrationStepsControlState.SetErrorAsync(ErrorTypes.ERROR_WARNING, ErrorCode.INTERNAL_ERROR.GetErrorString(exception.Message));

            _openModalNavigator.Navigate();
        }

        private void OnUninstallationProgress(OldClientUninstallMessageType uninstallMessageType, string args)
        {
            string uninstallText = uninstallMessageType.GetUninstallString(args);

            // Every progress message, including the first, marks the uninstall as running, which
            // disables the navigation and install buttons.
            _isUninstalling = true;
            UninstallText = uninstallText;
            UninstallContent = UninstallationType.Uninstalling;

            UninstallPropertyChanged();
        }

        private void OnUninstallationFailed()
        {
            // UninstallText keeps the last progress message here, whereas completion clears it.
            _isUninstalling = false;
            UninstallContent = UninstallationType.Failed;

            UninstallPropertyChanged();
        }

        private void OnUninstallationCompleted()
        {
            _isUninstalling = false;
            UninstallText = string.Empty;
            UninstallContent = UninstallationType.Completed;

            UninstallPropertyChanged();
        }

        private void UninstallPropertyChanged()
        {
            // All five properties depend on the fields the three handlers change, so each handler
            // raises the full set instead of tracking which ones moved.
            OnPropertyChanged(nameof(IsUninstallInProgress));
            OnPropertyChanged(nameof(AreNavigationButtonsEnabled));
            OnPropertyChanged(nameof(IsInstallButtonEnabled));
            OnPropertyChanged(nameof(UninstallText));
            OnPropertyChanged(nameof(UninstallContent));
        }

        public override void Dispose()
        {
            // Detaching first removes the checker's references to this instance, so later
            // uninstall events no longer reach a disposed view model.
            UnregisterEvents();

            base.Dispose();
        }

        #endregion
    }
}
