/*
 * Builds the admin view of old VPN connections that can be migrated. On construction it reads
 * every old configuration from disk, subscribes to the store's MigratedConnectionsLoaded event and
 * asks the service over the pipe for migrated connections. When the store raises that event with a
 * list of migrated paths, AddExistingConnectionAsync skips already imported entries and matches
 * the rest by name against connections kept in the shared MigrationStepsControlState. It then
 * validates each file and adds an item view model to Connections. Items call back through
 * SelectionChanged, and collection or item changes raise the aggregate properties AllSelected,
 * CanMigrate and SelectEnabled. Dispose detaches the store handler and disposes the shared state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Common;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Local;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MigrationContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Pages.Migration.Steps
{
    internal class MigrationImportAdminStepControlVm : VmBaseWithConnections
    {
        #region Fields

        private readonly MigrationStepsControlState _migrationStepsControlState;

        private readonly INavigator _openModalNavigator;

        private readonly IConnectionStore _connectionsStore;

        private readonly IAsyncPipeHandler _asyncPipeHandler;

        /// <summary>
        /// Factory for item view models; it receives the old connection and this parent, which each
        /// item calls back through SelectionChanged.
        /// </summary>
        private readonly Func<ExistingVpnConnection, MigrationImportAdminStepControlVm, MigrationImportAdminStepItemControlVm> _createMigrationImportStepItemControlVm;

        /// <summary>
        /// Kept so Dispose can detach the exact delegate that Initialize attached; stays null when
        /// no old configurations were read.
        /// </summary>
        private Action<List<string>>? _migratedConnectionsLoadedHandler;

        #endregion

        #region Public member

        /// <summary>
        /// Hides the base class's Connections with a collection of item view models for this step.
        /// </summary>
        public new ObservableCollection<MigrationImportAdminStepItemControlVm> Connections { get; } = [];

        public bool CollectionIsVisible => Connections.Count != 0;

        /// <summary>
        /// Reading returns true for an empty list. Writing true or false sets every item, and each
        /// item's setter calls back into SelectionChanged.
        /// </summary>
        public bool AllSelected { get => AreAllSelected(); set => ChangeSelection(value); }

        /// <summary>
        /// Reads the shared state's OldConnections, not Connections: it is true while any stored
        /// old connection still has Migration false.
        /// </summary>
        public bool CanMigrate => _migrationStepsControlState.OldConnections.Any(connection => !connection.Migration);

        /// <summary>
        /// True while at least one item still accepts selection; items that failed or finished
        /// importing turn their selection off.
        /// </summary>
        public bool SelectEnabled => Connections.Any(c => c.SelectionEnabled);
        #endregion

        #region Public Commands
        public ICommand ImportCommand { get; }

        public ICommand NextCommand { get; }

        public ICommand BackCommand { get; }

        #endregion

        #region Constructor

        public MigrationImportAdminStepControlVm(
            IConnectionStore connectionsStore,
            IAsyncPipeHandler asyncPipeHandler,
            MigrationStateContextWrapper migrationStateContextWrapper,
            Func<ExistingVpnConnection, MigrationImportAdminStepControlVm, MigrationImportAdminStepItemControlVm> createMigrationImportStepItemControlVm,
            MigrationImportCommandContextWrapper migrationImportCommandContextWrapper
        ) : base(connectionsStore)
        {
            _migrationStepsControlState = migrationStateContextWrapper.MigrationStepsControlState;

            _openModalNavigator = migrationStateContextWrapper.OpenErrorModalNavigator;

            _connectionsStore = connectionsStore;

            _asyncPipeHandler = asyncPipeHandler;

            _createMigrationImportStepItemControlVm = createMigrationImportStepItemControlVm;

            ImportCommand = migrationImportCommandContextWrapper.MigrationImportCommand(migrationStateContextWrapper.MigrationStepsControlState, ExceptionCallback);
            BackCommand = migrationImportCommandContextWrapper.NavigateWelcomeStepCommand();

            NextCommand = migrationImportCommandContextWrapper.NavigateFinalStepCommand();

            Initialize();

            Connections.CollectionChanged += OnCollectionChanged;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Any add or clear can change every aggregate property, so all four are raised together.
        /// </summary>
        private void OnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Connections));

            OnPropertyChanged(nameof(AllSelected));

            OnPropertyChanged(nameof(CanMigrate));

            OnPropertyChanged(nameof(SelectEnabled));
        }

        private async void ExceptionCallback(Exception exception)
        {
            // Stored before navigating so the error modal finds the message in the shared state.
            await _migrationStepsControlState.SetErrorAsync(ErrorTypes.ERROR_WARNING, ErrorCode.INTERNAL_ERROR.GetErrorString(exception.Message));

            _openModalNavigator.Navigate();
        }

        /// <summary>
        /// Displays a success message.
        /// </summary>
        public async void OnSuccess()
        {
            // Reuses the error modal route, but with a success type and the migration-success
            // message.
            await _migrationStepsControlState.SetErrorAsync(ErrorTypes.ERROR_SUCCESS, ErrorCode.MIGRATION_SUCCESS.GetErrorString());

            _openModalNavigator.Navigate();
        }

        /// <summary>
        /// Adds new connections that haven't been imported yet from
        /// <see cref="Vpn2ConfigData.GetAllConfigurations"/> and adds them to <see cref="MigrationStepsControlState.OldConnections"/><br/>
        /// and sends a command to the SSLVPN service to update the connection list.
        /// </summary>
        private async void Initialize()
        {
            // A null result ends initialization without subscribing or contacting the service, so
            // the list stays empty and CollectionIsVisible stays false.
            List<ExistingVpnConnection>? oldConnections = Vpn2ConfigData.GetAllConfigurations();
            if (oldConnections == null)
            {
                return;
            }

            // The lambda captures the configurations read above. It is attached before the pipe
            // command is sent, so an event raised in response finds it already subscribed.
            _migratedConnectionsLoadedHandler = async paths => await AddExistingConnectionAsync(oldConnections, paths);
            _connectionsStore.MigratedConnectionsLoaded += _migratedConnectionsLoadedHandler;

            await _asyncPipeHandler.SendPipeCommand(CommandTypes.CMD_GET_MIGRATED_CONNECTIONS, PayloadTypes.STRING, string.Empty);
        }

        /// <summary>
        /// Adds an connection to the collection shown in the UI.
        /// </summary>
        /// <param name="connections">A list of all (imported and not imported) v2 connections that where read from the local filesystem.</param>
        /// <param name="migratedConnectionList">A list of all migrated connection paths.</param>
        private async Task AddExistingConnectionAsync(IEnumerable<ExistingVpnConnection> connections, List<string> migratedConnectionList)
        {
            // Names are copied so suffixes can be stripped without touching the stored
            // connections; their positions stay aligned with OldConnections for the index lookup
            // below.
            var names = _migrationStepsControlState.OldConnections.Select(x => x.Name).ToList();

            for (int i = 0; i < names.Count; i++)
            {
                // Cuts a trailing parenthesised suffix from the last '(' onward. For example,
                // "Office (2)" becomes "Office " with its space kept, so only a connection named
                // exactly "Office " pairs with it.
                if (names[i].EndsWith(')'))
                {
                    int startIndex = names[i].LastIndexOf('(');
                    if (startIndex >= 0)
                    {
                        names[i] = names[i].Substring(0, startIndex);
                    }
                }
            }

            foreach (ExistingVpnConnection existingVpnConnection in connections)
            {
                // Paths reported as migrated are skipped, except those migrated during this
                // session.
                if (IsAlreadyImported(migratedConnectionList, existingVpnConnection.ConfigPath))
                {
                    OnPropertyChanged(nameof(CollectionIsVisible));

                    continue;
                }

                // On a name match, the item is built from the already stored old connection rather
                // than the freshly read one, and nothing new is added to the shared state.
                if (names.Contains(existingVpnConnection.Name))
                {
                    int index = names.IndexOf(existingVpnConnection.Name);

                    MigrationImportAdminStepItemControlVm vm = _createMigrationImportStepItemControlVm(_migrationStepsControlState.OldConnections[index], this);
                    CheckCanBeImported(vm, existingVpnConnection.ConfigPath);

                    OnPropertyChanged(nameof(CollectionIsVisible));
                }
                else
                {
                    MigrationImportAdminStepItemControlVm? migrationImportAdminStepItemControlVm;

                    // Connections already marked Imported get no item in this branch; only the
                    // dispatcher yield and the visibility update run for them.
                    if (existingVpnConnection is { Imported: false })
                    {
                        migrationImportAdminStepItemControlVm = _createMigrationImportStepItemControlVm(existingVpnConnection, this);
                        if (migrationImportAdminStepItemControlVm != null)
                        {
                            // Recorded in the shared state so later runs can match it by name and
                            // CanMigrate can see it.
                            _migrationStepsControlState.AddOldItem(existingVpnConnection);

                            // Any property change on the item raises this view model's aggregate
                            // properties again.
                            migrationImportAdminStepItemControlVm.PropertyChanged += OnMigrationConnectionChanged;

                            CheckCanBeImported(migrationImportAdminStepItemControlVm, existingVpnConnection.ConfigPath);
                        }
                    }

                    // Yields to the dispatcher at ContextIdle after each unmatched connection, so
                    // pending rendering and input run before the next file is read and validated.
                    await Dispatcher.Yield(DispatcherPriority.ContextIdle);

                    OnPropertyChanged(nameof(CollectionIsVisible));
                }
            }
        }

        /// <summary>
        /// Compares exact config paths against the connections migrated during this session.
        /// </summary>
        private bool WasJustMigrated(string configPath)
        {
            foreach (ExistingVpnConnection connection in _migrationStepsControlState.JustMigratedConnections)
            {
                if (connection.ConfigPath.Equals(configPath))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true only when configPath appears in the migrated list and was not migrated
        /// during this session; an empty list gives false.
        /// </summary>
        private bool IsAlreadyImported(List<string> alreadyMigratedConnections, string configPath)
        {
            foreach (string alreadyMigratedConnection in alreadyMigratedConnections)
            {
                if (!WasJustMigrated(configPath))
                {
                    if (alreadyMigratedConnection.Equals(configPath))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads and validates the file, then adds the item to Connections whether or not it is
        /// valid; any exception while reading or validating counts as invalid.
        /// </summary>
        private void CheckCanBeImported(MigrationImportAdminStepItemControlVm vm, string configPath)
        {
            bool valid;

            try
            {
                string content = File.ReadAllText(configPath);

                valid = ConfigValidation.IsValidOVPNConfig(content).Valid;
            }
            catch // file was deleted / permissions where changed etc.
            {
                valid = false;
            }

            Connections.Add(vm);
            if (!valid)
            {
                // Marking happens after the add, so the item is already listed when its status
                // switches to failed and its selection turns off.
                vm.CannotImport();
            }
        }

        private void OnMigrationConnectionChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(AllSelected));

            OnPropertyChanged(nameof(CanMigrate));

            OnPropertyChanged(nameof(Connections));

            OnPropertyChanged(nameof(SelectEnabled));
        }

        /// <summary>
        /// Returns false at the first unselected item; an empty list falls through to true.
        /// </summary>
        private bool AreAllSelected()
        {
            foreach (MigrationImportAdminStepItemControlVm connection in Connections)
            {
                if (!connection.Selected)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Each item's Selected setter notifies this view model, so AllSelected is raised once per
        /// item.
        /// </summary>
        private void ChangeSelection(bool select)
        {
            if (select)
            {
                foreach (MigrationImportAdminStepItemControlVm connection in Connections)
                {
                    connection.Selected = true;
                }

                return;
            }

            foreach (MigrationImportAdminStepItemControlVm connection in Connections)
            {
                connection.Selected = false;
            }
        }

        /// <summary>
        /// Called by each item whenever its Selected value is set.
        /// </summary>
        public void SelectionChanged()
        {
            OnPropertyChanged(nameof(AllSelected));
        }

        public override void Dispose()
        {
            if (_migratedConnectionsLoadedHandler != null)
            {
                _connectionsStore.MigratedConnectionsLoaded -= _migratedConnectionsLoadedHandler;
                _migratedConnectionsLoadedHandler = null;
            }

            // Disposes the MigrationStepsControlState taken from the shared wrapper, not only this
            // view model's own resources.
            _migrationStepsControlState.Dispose();

            // Clearing raises CollectionChanged while OnCollectionChanged is still attached, so
            // the aggregate properties are raised one last time.
            Connections.Clear();

            base.Dispose();
        }
        #endregion
    }
}
