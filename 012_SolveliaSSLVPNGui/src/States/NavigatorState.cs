/*
 * Holds the current top-level view model; assigning a new one disposes the previous one and then
 * raises CurrentVmChanged.
 */
using Solvelia.SSLVPN.Gui.Pages;

namespace Solvelia.SSLVPN.Gui.States
{
  public class NavigatorState : StateBase
  {
    public event Action? CurrentVmChanged;

    private VmBase? _currentVm;
    public VmBase? CurrentVm
    {
      get => _currentVm;
      set
      {
        _currentVm?.Dispose();
        _currentVm = value;
        CurrentVmChanged?.Invoke();
      }
    }
  }
}
