/*
 * On each Navigate call, builds a new page view model through the factory, wraps it in a
 * MainLayoutVm and makes that the shared current view model.
 */
using Solvelia.AutoUpdater.Core.Services;
using Solvelia.AutoUpdater.GUI.Layouts;
using Solvelia.AutoUpdater.GUI.Pages;

namespace Solvelia.AutoUpdater.GUI.Navigations
{
  internal class MainLayoutNavigation<TViewModel> : INavigation
    where TViewModel : BaseVm
  {
    private readonly IUpdateService _updateService;
    private readonly NavigationState _navigationState;
    private readonly Func<TViewModel> _createVm;

    public MainLayoutNavigation(IUpdateService updateService, NavigationState navigationState, Func<TViewModel> createVm)
    {
      _updateService = updateService;
      _navigationState = navigationState;
      _createVm = createVm;
    }

    public void Navigate()
    {
      // Assigning CurrentVm disposes the previous layout and its page before announcing the
      // change.
      _navigationState.CurrentVm = new MainLayoutVm(_updateService, _createVm());
    }
  }
}
