/*
 * Wraps one existing VPN configuration for the import list and turns its Imported,
 * MigrationEnabled and Migration flags into display states. It listens to the connection store and
 * marks the item as imported when a connection with the same name is added. It raises every
 * display property again whenever the wrapped model changes.
 */
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Models;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Gui.Pages.Migration.Steps;
internal class MigrationImportStepItemControlVm : VmBase
{
    private readonly IConnectionStore _connectionStore;
    private readonly ExistingVpnConnection _existingVpnConnection;

    public string ConnectionName => _existingVpnConnection.Name;
    public bool ImportSuccess => _existingVpnConnection.Imported;
    /// <summary>
    /// Written as (Imported, MigrationEnabled, Migration): loading is (false, true, any), success
    /// is (true, any, any), failed is (false, false, true), and information is any state where
    /// Migration is false.
    /// </summary>
    public bool ImportFailed => !_existingVpnConnection.Imported && !_existingVpnConnection.MigrationEnabled && _existingVpnConnection.Migration;
    public bool ImportInformation => !_existingVpnConnection.Migration;
    public bool IsLoading => _existingVpnConnection.MigrationEnabled && !_existingVpnConnection.Imported;

    public MigrationImportStepItemControlVm(IConnectionStore connectionStore, ExistingVpnConnection existingVpnConnection)
    {
        _connectionStore = connectionStore;
        _existingVpnConnection = existingVpnConnection;

        RegisterEvents();
    }

    /// <summary>
    /// Sets the flags to Imported false, MigrationEnabled false and Migration true. This makes
    /// ImportFailed true and the other three display states false.
    /// </summary>
    public void CannotImport()
    {
        _existingVpnConnection.MigrationEnabled = false;
        _existingVpnConnection.Migration = true;
        _existingVpnConnection.Imported = false;

        OnPropertyChanged();
    }

    #region Events

    private void RegisterEvents()
    {
        _connectionStore.ConnectionAdded += OnConnectionAdded;
        _existingVpnConnection.PropertyChanged += OnPropertyChanged;
    }

    private void UnregisterEvents()
    {
        _connectionStore.ConnectionAdded -= OnConnectionAdded;
        _existingVpnConnection.PropertyChanged -= OnPropertyChanged;
    }

    private Task OnConnectionAdded(ConnectionObject connectionObject)
    {
        // Matching uses the exact, case-sensitive name. A match switches the item from loading to
        // success.
        if (connectionObject.Connection.Name.Equals(ConnectionName, StringComparison.Ordinal))
        {
            _existingVpnConnection.Imported = true;
            _existingVpnConnection.MigrationEnabled = false;

            OnPropertyChanged(nameof(ImportSuccess));
            OnPropertyChanged(nameof(IsLoading));
            OnPropertyChanged(nameof(ImportFailed));
            OnPropertyChanged(nameof(ImportInformation));
        }
        // Returns a completed task because the store's event expects a handler that returns a
        // Task, and there is no work to await.
        return Task.CompletedTask;
    }

    private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged();
    }

    private void OnPropertyChanged()
    {
        OnPropertyChanged(nameof(IsLoading));
        OnPropertyChanged(nameof(ImportInformation));
        OnPropertyChanged(nameof(ImportSuccess));
        OnPropertyChanged(nameof(ImportFailed));
        OnPropertyChanged(nameof(ConnectionName));
    }

    #endregion Events

    #region dispose

    /// <summary>
    /// Unsubscribing matters because the store and the model can outlive this item and would
    /// otherwise keep it reachable through their events.
    /// </summary>
    public override void Dispose()
    {
        UnregisterEvents();
        base.Dispose();
    }

    #endregion dispose
}
