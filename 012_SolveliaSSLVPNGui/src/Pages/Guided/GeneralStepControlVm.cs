/*
 * View model for the first guided step, where the user names the new connection, picks SSL VPN or
 * WireGuard and marks it as a system connection. Every value is read from and written to the
 * shared ConnectionCreationObject in GuidedStepsControlState. The chosen type selects which
 * injected command factory builds NextCommand. A ConnectionNameChanged subscription keeps
 * NextCommandIsEnabled current until Dispose. Command failures are written to GuidedPageState as
 * an error, and then the error modal is opened.
 */
using System;
using System.Windows.Input;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Exceptions;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.GuidedContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Profiles;

namespace Solvelia.SSLVPN.Gui.Pages.Guided
{
    internal class GeneralStepControlVm : VmBase
    {
        private readonly ApplicationStore _applicationStore;

        private readonly GuidedPageState _guidedPageState;
        private readonly GuidedStepsControlState _guidedStepsControlState;
        private readonly CreateCommand<GeneralStepControlVm> _remoteHostStepNavigateCommand;
        private readonly CreateCommand<GeneralStepControlVm> _wgRemoteHostStepNavigateCommand;
        private readonly INavigator _openModalNavigator;
        private bool _isSystem;

        /// <summary>
        /// Not a copy: edits go straight into the object shared by all guided steps.
        /// </summary>
        private Core.Aggregates.ConnectionCreationObject NewConnection => _guidedStepsControlState.ConnectionCreationObject;

        public bool IsSslVpn
        {
            // False whenever restrictions forbid SSL VPN imports, even if ImportType is Ovpn. In
            // that case NextCommand falls back to the WireGuard command.
            get => SslVpnIsEnabled && NewConnection.ImportType == ImportTypeEnum.Ovpn;
            set
            {
                // False selects Wireguard; there is no third option here. NextCommand is raised as
                // well because its value depends on this flag.
                _guidedStepsControlState.SetConnectionType(value ? ImportTypeEnum.Ovpn : ImportTypeEnum.Wireguard);
                OnPropertyChanged(nameof(IsSslVpn));
                OnPropertyChanged(nameof(NextCommand));
            }
        }

        public string ConfigurationName
        {
            get => NewConnection.ConnectionName;
            set
            {
                _guidedStepsControlState.SetConnectionName(value);
                OnPropertyChanged(nameof(ConfigurationName));
            }
        }
        public bool IsSystem
        {
            // Returns the local field, not NewConnection.IsSystemConnection. The setter keeps the
            // two in step, but a change made elsewhere to the connection object does not show up
            // here.
            get => _isSystem;
            set
            {
                _isSystem = value;
                NewConnection.IsSystemConnection = value;

                OnPropertyChanged(nameof(IsSystem));
            }
        }

        /// <summary>
        /// A null Restrictions object means no limits, so the type is allowed.
        /// </summary>
        public bool SslVpnIsEnabled => _applicationStore.Restrictions == null || _applicationStore.Restrictions.ConnectionsImportSSLVPNAllowed;

        public bool WgIsEnabled => _applicationStore.Restrictions == null || _applicationStore.Restrictions.ConnectionsImportWireGuardAllowed;

        public bool NextCommandIsEnabled => !(string.IsNullOrEmpty(NewConnection.ConnectionName));

        /// <summary>
        /// IsAdmin comes from the base class. Portable mode always locks the type choice.
        /// </summary>
        public bool ConnectionTypeIsEnabbled => IsAdmin && !_applicationStore.IsPortable;


        /// <summary>
        /// Each read calls the factory, so it returns a new command. Raising PropertyChanged for
        /// NextCommand makes the binding fetch the command that matches the current type.
        /// </summary>
        public ICommand NextCommand =>
            IsSslVpn ? _remoteHostStepNavigateCommand.Invoke(this, ExceptionCallback)
            : _wgRemoteHostStepNavigateCommand.Invoke(this, ExceptionCallback);

        public GeneralStepControlVm(GuidedStateContextWrapper stateContextWrapper,
            ApplicationStore applicationStore,
            CreateCommand<GeneralStepControlVm> remoteHostStepNavigateCommand,
            CreateCommand<GeneralStepControlVm> wgRemoteHostStepNavigateCommand)
        {
            _applicationStore = applicationStore;

            _guidedPageState = stateContextWrapper.GuidedPageState;
            _guidedStepsControlState = stateContextWrapper.GuidedStepsControlState;
            _openModalNavigator = stateContextWrapper.OpenErrorModalNavigator;
            _remoteHostStepNavigateCommand = remoteHostStepNavigateCommand;
            _wgRemoteHostStepNavigateCommand = wgRemoteHostStepNavigateCommand;
            RegisterEvents();
            Initialized();
        }

        private void Initialized()
        {
            // Normalises ImportType: Ovpn stays Ovpn, and any other value becomes Wireguard.
            _guidedStepsControlState.SetConnectionType(NewConnection.ImportType == ImportTypeEnum.Ovpn ? ImportTypeEnum.Ovpn : ImportTypeEnum.Wireguard);
        }

        private void RegisterEvents()
        {
            _guidedStepsControlState.ConnectionNameChanged += OnConnectionNameChanged;
        }

        private void UntergisterEvents()
        {
            _guidedStepsControlState.ConnectionNameChanged -= OnConnectionNameChanged;
        }

        /// <summary>
        /// A GuidedStepException shows the text for its error code; any other exception shows its
        /// Message. Both then open the error modal. It is async void, so the factories can take it
        /// as a plain callback.
        /// </summary>
        private async void ExceptionCallback(Exception ex)
        {
            if (ex is GuidedStepException gs)
            {
                await _guidedPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, gs.Error.GetErrorString());
                _openModalNavigator.Navigate();
                return;
            }

            await _guidedPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
            _openModalNavigator.Navigate();
        }

        private void OnConnectionNameChanged()
        {
            OnPropertyChanged(nameof(NextCommandIsEnabled));
        }

        public override void Dispose()
        {
            UntergisterEvents();
            base.Dispose();
        }
    }
}
