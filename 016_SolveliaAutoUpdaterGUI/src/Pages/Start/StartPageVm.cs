/*
 * View model for the first page: it shows a fixed checking message and waits for the update
 * service's events. It moves to the update page when an update is available, or to the result page
 * on success or error. It does not start the check itself; the events come from the shared
 * service.
 */
using Solvelia.AutoUpdater.Core.Models;
using Solvelia.AutoUpdater.Core.Services;
using Solvelia.AutoUpdater.GUI.Commands;
using Solvelia.AutoUpdater.GUI.Navigations;

namespace Solvelia.AutoUpdater.GUI.Pages.Start
{
  internal class StartPageVm : BaseVm
  {
    private readonly IUpdateService _updateService;
    private readonly INavigation _errorNavigation;
    private readonly INavigation _updateNavigation;

    public string InfoText => "Checking for updates ...";

    public StartPageVm(IUpdateService updateService, INavigation updateNavigation, INavigation errorNavigation)
    {
      _errorNavigation = errorNavigation;
      _updateNavigation = updateNavigation;
      _updateService = updateService;
      // Subscribed in the constructor so service events move the view on; Dispose removes the
      // handlers, because the service outlives this page and would otherwise keep navigating from
      // it.
      _updateService.UpdateAvaliableEvent += OnUpdateAvaliable;
      _updateService.UpdateSuccessEvent += OnUpdateStatusChanged;
      _updateService.UpdateErrorEvent += OnUpdateStatusChanged;
    }

    private void OnUpdateAvaliable()
    {
      _updateNavigation.Navigate();
    }

    private void OnUpdateStatusChanged()
    {
      _errorNavigation.Navigate();
    }

    public override void Dispose()
    {
      _updateService.UpdateAvaliableEvent -= OnUpdateAvaliable;
      _updateService.UpdateSuccessEvent -= OnUpdateStatusChanged;
      _updateService.UpdateErrorEvent -= OnUpdateStatusChanged;
      base.Dispose();
    }
  }
}
