/*
 * Drives the import step of the migration wizard. It loads the existing VPN configurations, sends
 * a pipe request for the connections already migrated, and fills Connections with one item view
 * model for each configuration to show. Each candidate's file is checked as an OpenVPN config, and
 * invalid ones are marked as not importable. The shared MigrationStepsControlState keeps the list
 * of old connections and of those just migrated. CanMigrate and CollectionIsVisible are raised
 * again whenever an item or the list changes. The import, back and next commands come from a
 * command wrapper, and failures go to the error modal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Input;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Common;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Local;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MigrationContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Pages.Migration.Steps;

internal class MigrationImportStepControlVm : VmBaseWithConnections
{
    private readonly MigrationStepsControlState _migrationStepsControlState;
    private readonly INavigator _openModalNavigator;
    private readonly IConnectionStore _connectionsStore;
    private readonly IAsyncPipeHandler _asyncPipeHandler;
    private readonly Func<ExistingVpnConnection, MigrationImportStepItemControlVm> _createMigrationImportStepItemControlVm;
    private Action<List<string>>? _migratedConnectionsLoadedHandler;

    public ObservableCollection<MigrationImportStepItemControlVm> Connections { get; } = new();

    public bool CollectionIsVisible => Connections.Count != 0;
    /// <summary>
    /// True while any old connection still has Migration unset. An empty list gives false.
    /// </summary>
    public bool CanMigrate => _migrationStepsControlState.OldConnections.Any(connection => !connection.Migration);
    public ICommand ImportCommand { get; }
    public ICommand NextCommand { get; }
    public ICommand BackCommand { get; }

    public MigrationImportStepControlVm(IConnectionStore connectionsStore, IAsyncPipeHandler asyncPipeHandler, MigrationStateContextWrapper migrationStateContextWrapper, Func<ExistingVpnConnection, MigrationImportStepItemControlVm> createMigrationImportStepItemControlVm, MigrationImportCommandContextWrapper migrationImportCommandContextWrapper) : base(connectionsStore)
    {
        _connectionsStore = connectionsStore;
        _asyncPipeHandler = asyncPipeHandler;
        _migrationStepsControlState = migrationStateContextWrapper.MigrationStepsControlState;
        _openModalNavigator = migrationStateContextWrapper.OpenErrorModalNavigator;
        _createMigrationImportStepItemControlVm = createMigrationImportStepItemControlVm;
        ImportCommand = migrationImportCommandContextWrapper.MigrationImportCommand(migrationStateContextWrapper.MigrationStepsControlState, ExceptionCallback);
        BackCommand = migrationImportCommandContextWrapper.NavigateWelcomeStepCommand();
        NextCommand = migrationImportCommandContextWrapper.NavigateFinalStepCommand();

        Initialize();
    }

    private async void ExceptionCallback(Exception exception)
    {
        await _migrationStepsControlState.SetErrorAsync(ErrorTypes.ERROR_WARNING, ErrorCode.INTERNAL_ERROR.GetErrorString(exception.Message));
        _openModalNavigator.Navigate();
    }

    /// <summary>
    /// Reports success through the same error modal, using a success type and message.
    /// </summary>
    public async void OnSuccess()
    {
        await _migrationStepsControlState.SetErrorAsync(ErrorTypes.ERROR_SUCCESS, ErrorCode.MIGRATION_SUCCESS.GetErrorString());
        _openModalNavigator.Navigate();
    }

    private async void Initialize()
    {
        // A null result means no configurations were read. The step then stays empty, with no
        // subscription and no request sent.
        List<ExistingVpnConnection>? oldConnections = Vpn2ConfigData.GetAllConfigurations();
        if (oldConnections == null)
        {
            return;
        }

        // The handler is kept in a field so Dispose can remove the same delegate instance; a
        // lambda written again there would not match it.
        _migratedConnectionsLoadedHandler = async paths =>
        {
            await AddExistingConnectionAsync(oldConnections, paths);
        };
        // Subscribing before the request is sent means an event raised in reply cannot arrive
        // before a handler is attached.
        _connectionsStore.MigratedConnectionsLoaded += _migratedConnectionsLoadedHandler;
        await _asyncPipeHandler.SendPipeCommand(CommandTypes.CMD_GET_MIGRATED_CONNECTIONS, PayloadTypes.STRING, string.Empty);
    }

    private async Task AddExistingConnectionAsync(IEnumerable<ExistingVpnConnection> connections, List<string> migratedConnectionList)
    {
        // Names are copied in the same order as OldConnections, so an index into names also
        // indexes that list. A trailing bracket suffix is cut off, so "Office(2)" becomes "Office"
        // and matches the configuration's base name.
        List<string> names = _migrationStepsControlState.OldConnections.Select(x => x.Name).ToList();
        for (int index = 0; index < names.Count; index++)
        {
            if (names[index].EndsWith(')'))
            {
                int startIndex = names[index].LastIndexOf('(');
                if (startIndex >= 0)
                {
                    names[index] = names[index].Substring(0, startIndex);
                }
            }
        }
        foreach (ExistingVpnConnection connection in connections)
        {
            if (IsAlreadyImported(migratedConnectionList, connection.ConfigPath))
            {
                continue;
            }
            // A configuration whose name matches an old connection reuses that entry instead of
            // adding a new one. IndexOf picks the first match when names repeat. These items are
            // not wired to OnMigrationChanged.
            if (names.Contains(connection.Name))
            {
                int index = names.IndexOf(connection.Name);
                MigrationImportStepItemControlVm vm = _createMigrationImportStepItemControlVm(_migrationStepsControlState.OldConnections[index]);
                CheckCanBeImported(vm, connection.ConfigPath);
                OnMigrationChanged();
                continue;
            }
            // Only configurations not yet imported become new entries. They are also recorded in
            // the shared state so that CanMigrate takes them into account.
            if (connection != null && !connection.Imported)
            {
                MigrationImportStepItemControlVm? viewModel = _createMigrationImportStepItemControlVm(connection);

                if (viewModel != null)
                {
                    _migrationStepsControlState.AddOldItem(connection);
                    viewModel.PropertyChanged += OnMigrationChanged;
                    CheckCanBeImported(viewModel, connection.ConfigPath);
                }
            }

            // Yields to the dispatcher at context-idle priority after each configuration, so the
            // list is drawn item by item instead of blocking the UI until the loop ends.
            await System.Windows.Threading.Dispatcher.Yield(System.Windows.Threading.DispatcherPriority.ContextIdle);
            OnMigrationChanged();
        }
    }

    private bool WasJustMigrated(string configPath)
    {
        foreach (var connection in _migrationStepsControlState.JustMigratedConnections)
        {
            if (connection.ConfigPath.Equals(configPath))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A path listed in JustMigratedConnections is never treated as imported, so connections
    /// migrated in this session stay visible. Any other path found in the pipe's list is skipped.
    /// An empty list means nothing is skipped.
    /// </summary>
    private bool IsAlreadyImported(List<string> alreadyMigratedConnections, string configPath)
    {
        foreach (var connectionPath in alreadyMigratedConnections)
        {
            if (WasJustMigrated(configPath))
            {
                continue;
            }

            if (connectionPath.Equals(configPath))
            {
                return true;
            }
        }
        return false;
    }

    private void CheckCanBeImported(MigrationImportStepItemControlVm vm, string configPath)
    {
        bool isValid;

        try
        {
            // Any failure while reading or validating the file, such as a missing path, counts as
            // invalid instead of stopping the loop.
            isValid = ConfigValidation.IsValidOVPNConfig(File.ReadAllText(configPath)).Valid;
        }
        catch
        {
            isValid = false;
        }

        // Invalid items are still added to the list, then flagged through CannotImport so they
        // show as failed.
        Connections.Add(vm);

        if (!isValid)
        {
            vm.CannotImport();
        }
    }
    #region Events

    private void OnMigrationChanged(object? sender, PropertyChangedEventArgs e)
    {
        OnMigrationChanged();
    }

    private void OnMigrationChanged()
    {
        OnPropertyChanged(nameof(CanMigrate));
        OnPropertyChanged(nameof(Connections));
        OnPropertyChanged(nameof(CollectionIsVisible));
    }

    #endregion Events

    #region dispose

    /// <summary>
    /// Removes the pipe-result handler before disposing the shared state and clearing the list, so
    /// a late reply cannot add items to a disposed step.
    /// </summary>
    public override void Dispose()
    {
        if (_migratedConnectionsLoadedHandler != null)
        {
            _connectionsStore.MigratedConnectionsLoaded -= _migratedConnectionsLoadedHandler;
            _migratedConnectionsLoadedHandler = null;
        }

        _migrationStepsControlState.Dispose();
        Connections.Clear();
        base.Dispose();
    }

    #endregion dispose
}
