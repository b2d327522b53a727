/*
 * View model for the wizard step where remote hosts are entered, working on NewConnection and
 * ServerToAdd, which it uses but does not declare. The host, port and protocol properties write
 * straight into ServerToAdd, while the viewer's visibility and Next's availability depend only on
 * whether NewConnection.RemoteServers has entries. The constructor builds its commands from
 * injected factories, subscribes to RemoteServers changes and fills ServerCollection from the
 * current list. Each later change goes to RemoteServerToChangeAsync and is followed by property
 * notifications. Dispose resets ServerToAdd, empties ServerCollection and unsubscribes before the
 * base cleanup.
 */
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Models;
using System;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Input;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.GuidedContextWrappers;

namespace Solvelia.SSLVPN.Gui.Pages.Guided.RemoteHostsStep
{
    internal class RemoteHostsStepControlVm : GuidedStepsBaseVm
    {
        /// <summary>
        /// Defaults to TCP; Initialize copies this default into ServerToAdd.Protocol, so a host
        /// added without touching the choice gets "tcp".
        /// </summary>
        private bool _networkProtocolIsTCP = true;

        public bool NetworkProtocolIsTCP
        {
            get => _networkProtocolIsTCP;
            set
            {
                _networkProtocolIsTCP = value;

                // Keeps ServerToAdd.Protocol in step with the flag: true gives "tcp", false gives
                // "udp".
                ServerToAdd.Protocol = _networkProtocolIsTCP ? "tcp" : "udp"; 

                OnPropertyChanged(nameof(NetworkProtocolIsTCP));
            }
        }
        /// <summary>
        /// Holds no value of its own; it reads and writes ServerToAdd.Name, so the view is told to
        /// re-read it after each collection change.
        /// </summary>
        public string RemoteHostName
        {
            get => ServerToAdd.Name;
            set
            {
                ServerToAdd.Name = value;
                OnPropertyChanged(nameof(RemoteHostName));
            }
        }
        public string RemoteHostPort
        {
            get => ServerToAdd.Port;
            set
            {
                ServerToAdd.Port = value;
                OnPropertyChanged(nameof(RemoteHostPort));
            }
        }

        public bool NextCommandIsEnabled
        {
            // Computed from the live count, so it updates in the view only through the
            // notification raised in OnCollectionChanged.
            get => NewConnection.RemoteServers.Count > 0;
        }

        public bool RmoteHostViewerIsVisible
        {
            get => NewConnection.RemoteServers.Count > 0;
        }

        public ICommand AddRemoteHostCommand { get; }
        public ICommand NextCommand { get; }
        public ICommand BackCommand { get; }

        public RemoteHostsStepControlVm(GuidedStateContextWrapper stateContext, GuidedRemoteHostsContextWrapper hostsContextWrapper, CreateCommand<RemoteHostsStepControlVm> sslVpnCertificatesStepNavigateCommand) 
            : base(stateContext.GuidedPageState, stateContext.GuidedStepsControlState, stateContext.OpenErrorModalNavigator, hostsContextWrapper.CreateGuidedServerCollectionItemControlVm)
        {
            // The navigation command receives this view model, and every command here gets
            // ExceptionCallback for its failures.
            NextCommand = sslVpnCertificatesStepNavigateCommand(this, ExceptionCallback);
            BackCommand = hostsContextWrapper.GeneralStepNavigateCommand();
            AddRemoteHostCommand = hostsContextWrapper.CreateAddRemoteHostCommand(ServerCollectionTypes.RemoteServers, ExceptionCallback);

            // Subscribing before Initialize, which copies hosts already in RemoteServers into
            // ServerCollection so they appear at once.
            RegisterEvents();
            Initialize();
        }

        private void Initialize()
        {
            ServerToAdd.Protocol = _networkProtocolIsTCP ? "tcp" : "udp";

            // Cleared first so ServerCollection mirrors RemoteServers instead of adding to items
            // it may already hold.
            ServerCollection.Clear();
            AddToCollection(NewConnection.RemoteServers, ServerCollectionTypes.RemoteServers);
        }

        private void RegisterEvents()
        {
            NewConnection.RemoteServers.CollectionChanged += OnCollectionChanged;
        }

        private void UnregisterEvents()
        {
            NewConnection.RemoteServers.CollectionChanged -= OnCollectionChanged;
        }

        /// <summary>
        /// An async void event handler: a failure in the update is caught, stored as ERROR_FAILURE
        /// with its message, and shown through the error modal.
        /// </summary>
        private async void OnCollectionChanged(Object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            try
            {
                await RemoteServerToChangeAsync(eventArgs, ServerCollectionTypes.RemoteServers);
            }
            catch (Exception ex)
            {
                await _guidedPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);

                _openErrorModalnavigator.Navigate();
            }

            // These notifications run whether or not the update failed, so visibility and Next
            // follow the current count.
            OnPropertyChanged(nameof(RemoteHostName));
            OnPropertyChanged(nameof(RemoteHostPort));
            OnPropertyChanged(nameof(RmoteHostViewerIsVisible));
            OnPropertyChanged(nameof(NextCommandIsEnabled));
        }

        public override void Dispose()
        {
            // A fresh RemoteServer discards any partly entered host, so a later view model starts
            // with empty input.
            _guidedStepsControlState.ServerToAdd = new RemoteServer();
            ServerCollection.Clear();

            // Detaches this instance from the shared RemoteServers list so it gets no further
            // change callbacks.
            UnregisterEvents();

            base.Dispose();
        }
    }
}
