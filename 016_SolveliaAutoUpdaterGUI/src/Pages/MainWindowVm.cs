/*
 * View model for the window: it exposes the shared NavigationState's current view model and
 * re-raises each change as PropertyChanged for CurrentVm, so the window's binding follows
 * navigation.
 */
using Solvelia.AutoUpdater.GUI.Commands;
using Solvelia.AutoUpdater.GUI.Navigations;

namespace Solvelia.AutoUpdater.GUI.Pages
{
  internal class MainWindowVm : BaseVm
  {
    private readonly NavigationState _navigationState;

    public BaseVm CurrentVm => _navigationState.CurrentVm;

    public MainWindowVm(NavigationState navigationState)
    {
      _navigationState = navigationState;
      _navigationState.CurrentVmChanged += OnCurrentVmChanged;
    }

    private void OnCurrentVmChanged()
    {
      OnPropertyChanged(nameof(CurrentVm));
    }

    public override void Dispose()
    {
      // Unsubscribing lets the singleton NavigationState release its reference to this instance.
      _navigationState.CurrentVmChanged -= OnCurrentVmChanged;
      base.Dispose();
    }
  }
}
