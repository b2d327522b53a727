/*
 * Holds the home page's connection-list view model and its selected connection view model,
 * disposing each one when it is replaced, and passes modal view models on to a ModalStateQueue.
 * Only ConnectionsContentVm raises a change event.
 */
using Solvelia.SSLVPN.Gui.Entities;
using Solvelia.SSLVPN.Gui.Pages;
using System;

namespace Solvelia.SSLVPN.Gui.States;
public class HomePageState : StateBase
{
    private VmBase _connectionsContentVm;

    private VmBase _selectedConnectionVm;

    public HomePageState()
    {
        // Binds the queue to the current WPF Application's Dispatcher, so this state can only be
        // built once that Application exists.
        _modalStateQueue = new ModalStateQueue<HomePageState>(System.Windows.Application.Current.Dispatcher, this);
    }

    private ModalStateQueue<HomePageState> _modalStateQueue;

    public VmBase SelectedConnectionVm
    {
        get
        {
            return _selectedConnectionVm;
        }
        set
        {
            _selectedConnectionVm?.Dispose();

            _selectedConnectionVm = value;
        }
    }

    public VmBase ConnectionsContentVm
    {
        get
        {
            return _connectionsContentVm;
        }
        set
        {
            _connectionsContentVm?.Dispose();

            _connectionsContentVm = value;

            ConnectionsContentVmChanged?.Invoke();
        }
    }

    public void EnqueueModal(VmBase vmBase)
    {
        _modalStateQueue.Enqueue(vmBase);
    }

    #region Events
    public event Action ConnectionsContentVmChanged;

    #endregion
}
