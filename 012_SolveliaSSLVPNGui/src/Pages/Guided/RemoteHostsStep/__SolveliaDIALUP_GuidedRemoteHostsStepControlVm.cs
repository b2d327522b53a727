/*
 * View model for a wizard step where peer endpoints are entered into
 * NewConnection.EndpointServers. Peer endpoint and port write through to ServerToAdd, whose
 * protocol is fixed to "udp" with no choice offered. Viewer visibility and Next availability both
 * depend only on whether EndpointServers has entries. Changes to that list are passed to
 * RemoteServerToChangeAsync and followed by property notifications, with failures sent to the
 * error modal. Dispose resets ServerToAdd, clears ServerCollection and unsubscribes before calling
 * the base.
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
    internal class WgRemoteHostsStepControlVm : GuidedStepsBaseVm
    {
        /// <summary>
        /// Both this and NextCommandIsEnabled use the live EndpointServers count and are refreshed
        /// only by OnCollectionChanged.
        /// </summary>
        public bool PeerEndpointViewerIsVisible
        {
            get => NewConnection.EndpointServers.Count > 0;
        }
        public bool NextCommandIsEnabled
        {
            get => NewConnection.EndpointServers.Count > 0;
        }
        /// <summary>
        /// No backing field; reads and writes ServerToAdd.Name, which is why the value is
        /// re-announced after each collection change.
        /// </summary>
        public string PeerEndpoint
        {
            get => ServerToAdd.Name;
            set
            {
                ServerToAdd.Name = value;
                OnPropertyChanged(nameof(PeerEndpoint));
            }
        }
        public string PeerPort
        {
            get => ServerToAdd.Port;
            set
            {
                ServerToAdd.Port = value;
                OnPropertyChanged(nameof(PeerPort));
            }
        }

        public ICommand AddAllowedIpCommand { get; }
        public ICommand AddRemoteServerCommand { get; }
        public ICommand NextCommand { get; }
        public ICommand BackCommand { get; }

        public WgRemoteHostsStepControlVm(GuidedStateContextWrapper stateContextWrapper, GuidedRemoteHostsContextWrapper hostsContextWrapper, CreateCommand<ServerCollectionTypes> createOpenGuidedServerCollectionCommand, CreateCommand<WgRemoteHostsStepControlVm> createWgCertificatesStepNavigateCommand) 
            : base(stateContextWrapper.GuidedPageState, stateContextWrapper.GuidedStepsControlState, stateContextWrapper.OpenErrorModalNavigator, hostsContextWrapper.CreateGuidedServerCollectionItemControlVm)
        {
            AddRemoteServerCommand = hostsContextWrapper.CreateAddRemoteHostCommand(ServerCollectionTypes.EndpointServers, ExceptionCallback);
            // Allowed IPs go to their own collection type through a separate command, not into
            // EndpointServers.
            AddAllowedIpCommand = createOpenGuidedServerCollectionCommand(ServerCollectionTypes.AllowedIps, ExceptionCallback);
            NextCommand = createWgCertificatesStepNavigateCommand(this, ExceptionCallback);
            BackCommand = hostsContextWrapper.GeneralStepNavigateCommand();

            RegisterEvents();
            Initialize();
        }

        private void Initialize()
        {
            // The protocol is always set to "udp" here; this step has no protocol choice.
            ServerToAdd.Protocol = "udp";

            ServerCollection.Clear();
            // Clearing first makes ServerCollection match EndpointServers exactly, including
            // endpoints added before this view model existed.
            AddToCollection(NewConnection.EndpointServers, ServerCollectionTypes.EndpointServers);
        }

        private void RegisterEvents()
        {
            NewConnection.EndpointServers.CollectionChanged += OnCollectionChanged;
        }

        private void UnregisterEvents()
        {
            NewConnection.EndpointServers.CollectionChanged -= OnCollectionChanged;
        }

        /// <summary>
        /// Because this is async void, exceptions are caught here and shown in the error modal
        /// rather than left to escape the event.
        /// </summary>
        private async void OnCollectionChanged(Object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            try
            {
                await RemoteServerToChangeAsync(eventArgs, ServerCollectionTypes.EndpointServers);
            }
            catch (Exception ex)
            {
                await _guidedPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
                _openErrorModalnavigator.Navigate();
            }

            // Raised after success or failure alike, so the view re-reads the input fields and the
            // count-based flags.
            OnPropertyChanged(nameof(PeerEndpoint));
            OnPropertyChanged(nameof(PeerPort));
            OnPropertyChanged(nameof(PeerEndpointViewerIsVisible));
            OnPropertyChanged(nameof(NextCommandIsEnabled));
        }

        public override void Dispose()
        {
            // Replaces ServerToAdd so no partly typed endpoint carries over to a later view model.
            _guidedStepsControlState.ServerToAdd = new RemoteServer();
            ServerCollection.Clear();

            // Detaches from the shared EndpointServers list so it no longer calls back into this
            // disposed instance.
            UnregisterEvents();

            base.Dispose();
        }
    }
}
