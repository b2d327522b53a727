/*
 * Holds the one current view model, disposing the old one on replacement and raising
 * CurrentVmChanged after each assignment.
 */
using Solvelia.AutoUpdater.GUI.Pages;

namespace Solvelia.AutoUpdater.GUI.Navigations
{
  internal class NavigationState
  {
    private BaseVm? _currentVm;

    public event Action? CurrentVmChanged;

    public BaseVm? CurrentVm
    {
      get => _currentVm;
      set
      {
        _currentVm?.Dispose();
        _currentVm = value;
        OnCurrentVmChanged();
      }
    }

    private void OnCurrentVmChanged()
    {
      CurrentVmChanged?.Invoke();
    }
  }
}
