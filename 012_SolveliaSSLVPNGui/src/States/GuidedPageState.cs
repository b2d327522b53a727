/*
 * Keeps the guided page's current view model; assigning a new one disposes the previous one before
 * CurrentVmChanged is raised.
 */
using System;
using Solvelia.SSLVPN.Gui.Pages;

namespace Solvelia.SSLVPN.Gui.States;
internal class GuidedPageState : StateBase
{
    private VmBase _currentVm;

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

}
