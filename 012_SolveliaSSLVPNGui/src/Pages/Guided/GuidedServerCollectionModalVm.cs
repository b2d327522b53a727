/*
 * Modal view model for editing one server list of the connection being built: remote servers,
 * allowed IPs, DNS servers or endpoint servers. The list is chosen by the ServerCollectionTypes
 * value. The constructor creates the add and close commands, subscribes to CollectionChanged on
 * the matching list of NewConnection, and then calls Initialize. Initialize resets ServerToAdd and
 * passes the chosen list to the base class's AddToCollection. Every later list change is forwarded
 * to RemoteServerToChangeAsync, and the bound properties are refreshed. Dispose reverses this: it
 * unsubscribes, resets ServerToAdd and clears ServerCollection.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.ModalContextWrappers;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Pages.Guided
{
    internal class GuidedServerCollectionModalVm : GuidedStepsBaseVm
    {
        protected readonly ServerCollectionTypes _serverCollectionTypes;

        /// <summary>
        /// A null collection compares as false, so the viewer is hidden both when there is no
        /// collection and when it is empty.
        /// </summary>
        public bool SeverCollectionViewerIsVisible => ServerCollection?.Count > 0;
        /// <summary>
        /// Depends only on the name; a port alone never enables adding.
        /// </summary>
        public bool AddServerButtonIsEnabled => !string.IsNullOrEmpty(ServerToAdd.Name);
        public string ServerName
        {
            get => ServerToAdd.Name;
            set
            {
                ServerToAdd.Name = value;
                OnPropertyChanged(nameof(ServerName));
                OnPropertyChanged(nameof(AddServerButtonIsEnabled));
            }
        }

        /// <summary>
        /// Allowed IPs and DNS entries have no port, so the port field is hidden for those two
        /// types.
        /// </summary>
        public bool ServerPortIsVisible => !(_serverCollectionTypes == ServerCollectionTypes.AllowedIps || _serverCollectionTypes == ServerCollectionTypes.DnsServers);

        public string ServerPort
        {
            get => ServerToAdd.Port;
            set
            {
                ServerToAdd.Port = value;
                OnPropertyChanged(nameof(ServerPort));
                OnPropertyChanged(nameof(AddServerButtonIsEnabled));
            }
        }

        public ICommand AddToCollectionCommand { get; }
        public ICommand CloseCommand { get; }

        public GuidedServerCollectionModalVm(GuidedModalStateContextWrapper guidedModalStateContextWrapper,
            ServerCollectionTypes serverCollectionTypes,
            Func<RemoteServer, ServerCollectionTypes, GuidedServerCollectionItemControlVm> createGuidedServerAddressItemControlVm,
            CreateCommand<ServerCollectionTypes> createAddCommand, CreateCommand createCloseCommand) :
        base(guidedModalStateContextWrapper.GuidedPageState, guidedModalStateContextWrapper.GuidedStepsControlState, guidedModalStateContextWrapper.OpenErrorModalNavigator, createGuidedServerAddressItemControlVm)
        {
            _serverCollectionTypes = serverCollectionTypes;

            AddToCollectionCommand = createAddCommand.Invoke(_serverCollectionTypes, ExceptionCallback);
            CloseCommand = createCloseCommand.Invoke();


            // Subscribing before Initialize means any change to the watched list made during
            // Initialize also reaches OnCollectionChanged.
            RegisterEvents();

            Initialize();
        }

        public void Initialize()
        {
            // Starts from a fresh entry, so values typed in an earlier modal are not carried over.
            _guidedStepsControlState.ServerToAdd = new();

            // Any value not listed falls to EndpointServers. For example, RemoteServers picks
            // NewConnection.RemoteServers.
            ObservableCollection<RemoteServer> serverCollection = _serverCollectionTypes switch
            {
                ServerCollectionTypes.RemoteServers => NewConnection.RemoteServers,
                ServerCollectionTypes.AllowedIps => NewConnection.AllowedIps,
                ServerCollectionTypes.DnsServers => NewConnection.DnsServers,
                _ => NewConnection.EndpointServers,
            };

            AddToCollection(serverCollection, _serverCollectionTypes);
        }

        private void RegisterEvents()
        {
            // Only the list matching this modal's type is watched. An unlisted type subscribes to
            // nothing.
            switch (_serverCollectionTypes)
            {
                case ServerCollectionTypes.RemoteServers:
                    NewConnection.RemoteServers.CollectionChanged += OnCollectionChanged;
                    break;
                case ServerCollectionTypes.AllowedIps:
                    NewConnection.AllowedIps.CollectionChanged += OnCollectionChanged;
                    break;
                case ServerCollectionTypes.DnsServers:
                    NewConnection.DnsServers.CollectionChanged += OnCollectionChanged;
                    break;
                case ServerCollectionTypes.EndpointServers:
                    NewConnection.EndpointServers.CollectionChanged += OnCollectionChanged;
                    break;
                default:
                    break;
            }
        }

        private void UnregisterEvents()
        {
            switch (_serverCollectionTypes)
            {
                case ServerCollectionTypes.RemoteServers:
                    NewConnection.RemoteServers.CollectionChanged -= OnCollectionChanged;
                    break;
                case ServerCollectionTypes.AllowedIps:
                    NewConnection.AllowedIps.CollectionChanged -= OnCollectionChanged;
                    break;
                case ServerCollectionTypes.DnsServers:
                    NewConnection.DnsServers.CollectionChanged -= OnCollectionChanged;
                    break;
                case ServerCollectionTypes.EndpointServers:
                    NewConnection.EndpointServers.CollectionChanged -= OnCollectionChanged;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// async void because it is an event handler. Any exception from RemoteServerToChangeAsync
        /// is reported through GuidedPageState and the error modal instead of propagating.
        /// </summary>
        private async void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                await RemoteServerToChangeAsync(e, _serverCollectionTypes);
            }
            catch (Exception ex)
            {
                await _guidedPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
                _openErrorModalnavigator.Navigate();
            }

            // Runs after the await whether or not it failed, so the inputs, list and button state
            // always refresh.
            OnPropertyChanged(nameof(ServerName));
            OnPropertyChanged(nameof(ServerPort));
            OnPropertyChanged(nameof(ServerCollection));
            OnPropertyChanged(nameof(SeverCollectionViewerIsVisible));
            OnPropertyChanged(nameof(AddServerButtonIsEnabled));

        }

        public override void Dispose()
        {
            // Unsubscribes first, so the Clear below cannot trigger OnCollectionChanged on this
            // disposed modal.
            UnregisterEvents();

            _guidedStepsControlState.ServerToAdd = new();
            ServerCollection.Clear();

            base.Dispose();
        }
    }
}
