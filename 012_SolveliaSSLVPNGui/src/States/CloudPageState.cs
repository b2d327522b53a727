/*
 * Holds the view model shown in the cloud page's current tab, disposing the old one when it is
 * replaced and raising an event. OpenModal only records the error type and completes
 * synchronously.
 */
using System;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Enumerations;

namespace Solvelia.SSLVPN.Gui.States;
internal class CloudPageState : StateBase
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

    public ValueTask OpenModal(ErrorTypes errorType)
    {
        ErrorType = errorType;
        return ValueTask.CompletedTask;
    }

    #region Events
    public event Action CurrentTabContentChanged;

    #endregion
}
