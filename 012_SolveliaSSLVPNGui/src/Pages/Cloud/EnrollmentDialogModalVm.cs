/*
 * View model for the enrollment dialog. The title and message type are chosen from the current
 * cloud status in ApplicationStore. A CONNECTED or DATA_RECEIVED status yields the override
 * wording with a warning type. A missing status or any other value yields the new-enrollment
 * wording and ERROR_UNKNOWN. The entered token is held in EnrollmentToken. The apply command is
 * built with this instance and an exception callback, while the close command comes from a plain
 * factory.
 */
using System;
using System.Windows.Input;

using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Stores;
using CloudStatus = Solvelia.SSLVPN.Enumerations.Cloud.CloudStatus;

namespace Solvelia.SSLVPN.Gui.Pages.Cloud
{
    // ------------------------------------------------------------------------
    // Modal Dialog ViewModel
    // ------------------------------------------------------------------------

    internal class EnrollmentDialogModalVm : VmBase
    {
        private readonly ApplicationStore _applicationStore;

        public ErrorTypes ErrorTypeContent
        {
            // A null CloudStatus makes the whole chain null, which falls to the default arm. For
            // example, CONNECTED gives ERROR_WARNING and null gives ERROR_UNKNOWN.
            get => _applicationStore.CloudStatus?.ConnectionInformations.Status switch
            {
                CloudStatus.CONNECTED => ErrorTypes.ERROR_WARNING,
                CloudStatus.DATA_RECEIVED => ErrorTypes.ERROR_WARNING,
                _ => ErrorTypes.ERROR_UNKNOWN
            };
        }

        public String EnrollmentTitle
        {
            // This uses the same status test as ErrorTypeContent, and the key is turned into
            // display text by the GetString extension.
            get => _applicationStore.CloudStatus?.ConnectionInformations.Status switch
            {
                CloudStatus.CONNECTED => "OVERRIDE_ENROLLMENT".GetString(),
                CloudStatus.DATA_RECEIVED => "OVERRIDE_ENROLLMENT".GetString(),
                _ => "NEW_ENROLLMENT".GetString()
            };
        }

        private String _enrollmentToken = String.Empty;

        public String EnrollmentToken
        {
            get => _enrollmentToken;
            set
            {
                // PropertyChanged is raised on every set, even when the new value equals the old
                // one.
                _enrollmentToken = value;
                OnPropertyChanged(nameof(EnrollmentToken));
            }
        }

        public ICommand ApplyEnrollmentCommand { get; }
        public ICommand CloseCommand { get; }

        // ------------------------------------------------------------------------
        // Constructor
        // ------------------------------------------------------------------------
        public EnrollmentDialogModalVm(
            ApplicationStore applicationStore,
            CreateCommand<EnrollmentDialogModalVm> createApplyEnrollmentCommand,
            CreateCommand createCloseCommand)
        {
            _applicationStore = applicationStore;

            // The factory receives this view model and ExceptionCallback, which ties the apply
            // command to this dialog's token and error routing.
            ApplyEnrollmentCommand = createApplyEnrollmentCommand(this, ExceptionCallback);
            CloseCommand = createCloseCommand();
        }

        // ------------------------------------------------------------------------
        // Error handling
        // ------------------------------------------------------------------------
        private void ExceptionCallback(Exception ex)
        {
        }

        // ------------------------------------------------------------------------
        // Override Dispose method
        // ------------------------------------------------------------------------
        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
