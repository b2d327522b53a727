/*
 * Keeps the information page's current tab view model; assigning a new one disposes the previous
 * one before CurrentTabContentChanged is raised.
 */
using System;
using Solvelia.SSLVPN.Gui.Pages;

namespace Solvelia.SSLVPN.Gui.States;
internal class InformationPageState : StateBase
{
    private VmBase _currentTabContentVm;

    public VmBase CurrentTabContentVm
    {
        get { return _currentTabContentVm; }
        set
        {
            _currentTabContentVm?.Dispose();

            _currentTabContentVm = value;

            CurrentTabContentChanged?.Invoke();
        }
    }

    #region Events
    public event Action CurrentTabContentChanged;

    #endregion
}
