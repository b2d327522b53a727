using Solvelia.AutoUpdater.Core.Services;
using Solvelia.AutoUpdater.GUI.Navigations;

namespace Solvelia.AutoUpdater.GUI.Pages.Progress
{
  internal class ProgressPageVm : BaseVm
  {
    private readonly IUpdateService _updateService;
    private readonly INavigation _errorNavigation;
    public string CurrentStep => _updateService.LastMessage;

    public double Progress { get; set; }

    /// <summary>
    /// Handlers are attached before the update starts so no early progress or result event is
    /// missed.
    /// </summary>
    public ProgressPageVm(IUpdateService updateService, INavigation errorNavigation)
    {
      _errorNavigation = errorNavigation;
      _updateService = updateService;
      _updateService.UpdateProgressEvent += OnUpdateProgress;
      _updateService.UpdateErrorEvent += OnUpdateStatusChanged;
      _updateService.UpdateSuccessEvent += OnUpdateStatusChanged;
      // Queued on the dispatcher: the install starts after the navigation has set this page, so a
      // result that comes at once still leaves it. The outcome arrives only through the events.
      System.Windows.Application.Current.Dispatcher.InvokeAsync(_updateService.ExecuteUpdateAsync);
    }

    /// <summary>
    /// Both properties are raised because the service updates its last message along with each
    /// progress value.
    /// </summary>
    private void OnUpdateProgress(double obj)
    {
      Progress = obj;
      OnPropertyChanged(nameof(Progress));
      OnPropertyChanged(nameof(CurrentStep));
    }

    /// <summary>
    /// Success and error both end on the status page.
    /// </summary>
    private void OnUpdateStatusChanged()
    {
      _errorNavigation.Navigate();
    }

    public override void Dispose()
    {
      _updateService.UpdateProgressEvent -= OnUpdateProgress;
      _updateService.UpdateErrorEvent -= OnUpdateStatusChanged;
      _updateService.UpdateSuccessEvent -= OnUpdateStatusChanged;
      base.Dispose();
    }
  }
}
