/*
 * Keeps the migration steps' current view model, disposing the previous one when it is replaced,
 * along with two observable lists of existing VPN connections for the UI to bind to.
 */
using System;
using System.Collections.ObjectModel;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.States;
internal class MigrationStepsControlState : StateBase
{
    private readonly ObservableCollection<ExistingVpnConnection> _oldConnections = new();
    private readonly ObservableCollection<ExistingVpnConnection> _justMigratedConnections = new();

    private VmBase _currentVm;

    public ObservableCollection<ExistingVpnConnection> OldConnections => _oldConnections;

    public ObservableCollection<ExistingVpnConnection> JustMigratedConnections => _justMigratedConnections;

    public VmBase CurrentVm
    {
        get { return _currentVm; }
        set
        {
            _currentVm?.Dispose();

            _currentVm = value;

            CurrentVmChanged?.Invoke();
        }
    }

    #region Events
    public event Action CurrentVmChanged;

    #endregion

    #region Methods


    public void AddOldItem(ExistingVpnConnection existingVpnConnection)
    {
        _oldConnections.Add(existingVpnConnection);
    }

    /// <summary>
    /// Only calls CloseModal; neither connection list nor the current view model is cleared.
    /// </summary>
    public void Dispose()
    {
        CloseModal();
    }
    #endregion
}
