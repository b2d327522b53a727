/*
 * Shows a device's cloud enrollment details and exposes a command built by an injected factory.
 * Each displayed property is computed on every read from the application store's current
 * CloudStatus and ProfileName, and falls back to localized placeholder text when a value is
 * missing. The constructor subscribes to the store's CloudStatusChanged event, and the handler
 * re-announces the affected properties so bindings read them again. Dispose must run to detach
 * that handler.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Models.Cloud;

namespace Solvelia.SSLVPN.Gui.Pages.Cloud.CloudTabs
{
    /// <summary>
    /// Interaktionslogik für EnrollmentTabControl.xaml
    /// </summary>
    public partial class EnrollmentTabControl : UserControl
    {
        public EnrollmentTabControl()
        {
            InitializeComponent();
        }
    }

    internal class EnrollmentTabControlVm : VmBase
    {
        private readonly ApplicationStore _applicationStore;
        

        public string ErollementStatus => GetErollementStatus();
        public string TennantDomain => GetTennantDomain();
        public string TennantName => GeTennantName();
        public string DeviceID => GetDeviceID();
        public string EnrollmentDate => GetEnrollmentDate();
        public string USPProfileName => GetProfileName();

        public ICommand OpenEnrollmentModalCommand { get; }

        public EnrollmentTabControlVm(ApplicationStore applicationStore,
                                      CreateCommand createOpenEnrollmentModalCommand)
        {
            _applicationStore = applicationStore;
            // The factory is invoked once, and the same command instance is kept for the view
            // model's lifetime.
            OpenEnrollmentModalCommand = createOpenEnrollmentModalCommand.Invoke();

            RegisterEvents();
        }

        private void RegisterEvents()
        {
            _applicationStore.CloudStatusChanged += CloudStatusChanged;
        }

        private void UnregisterEvents()
        {
            _applicationStore.CloudStatusChanged -= CloudStatusChanged;
        }

        private void CloudStatusChanged()
        {
            UpdateCloudStatus();
        }

        private void UpdateCloudStatus()
        {
            // USPProfileName is not among these, so this handler never prompts bindings to re-read
            // it.
            OnPropertyChanged("ErollementStatus");
            OnPropertyChanged("TennantDomain");
            OnPropertyChanged("TennantName");
            OnPropertyChanged("DeviceID");
            OnPropertyChanged("EnrollmentDate");
        }

        private string GetErollementStatus()
        {
            // A null CloudStatus counts as inactive through the null-coalescing false.
            if(_applicationStore.CloudStatus?.Informations.Active ?? false)
                return "ENROLLMENT_ACTIVE".GetString();

            return "ENROLLMENT_INACTIVE".GetString();
        }

        private string GetTennantDomain()
        {
            // Both a missing status and an empty domain fall back to the unenrolled text.
            if(!string.IsNullOrEmpty(_applicationStore.CloudStatus?.Informations.TenantDomain))
                return _applicationStore.CloudStatus?.Informations.TenantDomain;

            return "CLIENT_UNENROLLED".GetString();
        }

        private string GetEnrollmentDate()
        {
            // DateTime.MinValue marks a date that was never set; a set date is rendered with the
            // default DateTime ToString format of the current culture.
            if(_applicationStore.CloudStatus?.Informations.EnrollmentDate != DateTime.MinValue)
                return _applicationStore.CloudStatus?.Informations.EnrollmentDate.ToString();

            return "CLIENT_UNENROLLED".GetString();
        }

        private string GetDeviceID()
        {
            // No placeholder here: this returns the raw device ID, or null when there is no
            // status.
            return _applicationStore.CloudStatus?.Informations.DeviceID;
        }

        private string GeTennantName()
        {
            if(!string.IsNullOrEmpty(_applicationStore.CloudStatus?.Informations.TenantName))
                return _applicationStore.CloudStatus?.Informations.TenantName;

            return "CLIENT_UNENROLLED".GetString();
        }

        private string GetProfileName()
        {
            if(!string.IsNullOrEmpty(_applicationStore.ProfileName))
                return _applicationStore.ProfileName;

            return "PROFILE_NOT_USED".GetString();
        }

        /// <summary>
        /// Unsubscribing first keeps the store's event from holding a reference to this view model
        /// after disposal.
        /// </summary>
        public override void Dispose()
        {
            UnregisterEvents();
            base.Dispose();
        }
    }
}
