/*
 * View model for the page offering an update: it shows an info text from application resources,
 * the changelog link, and commands to cancel, open the link or proceed to the progress page. While
 * shown, it listens for update errors and moves to the result page when one occurs.
 */
using System.Windows;
using System.Windows.Input;
using Solvelia.AutoUpdater.Core.Services;
using Solvelia.AutoUpdater.GUI.Commands;
using Solvelia.AutoUpdater.GUI.Navigations;

namespace Solvelia.AutoUpdater.GUI.Pages.Start
{
  internal class UpdatePageVm : BaseVm
  {
    private readonly IUpdateService _updateService;
    private readonly INavigation _errorNavigation;
    public string InfoText => GetInfoText();

    public string ChangelogUrl => _updateService.ChanglogUrl;

    public ICommand CancelCmd { get; }
    public ICommand UpdateCmd { get; }

    public ICommand LinkCommand { get; }

    public UpdatePageVm(IUpdateService updateService, INavigation progressNavigation, INavigation errorNavigation)
    {
      _errorNavigation = errorNavigation;
      _updateService = updateService;

      CancelCmd = new CloseCmd();
      // Proceeding runs the progress navigation, whose new ProgressPageVm starts the install.
      UpdateCmd = new NavigateCmd(progressNavigation);
      LinkCommand = new LinkCmd(_updateService);
      _updateService.UpdateErrorEvent += OnUpdateError;
    }

    /// <summary>
    /// Looks up the UpdateAvaliableText resource on each read; a missing resource makes
    /// FindResource throw, and the catch falls back to the fixed English text.
    /// </summary>
    private string GetInfoText()
    {
      try
      {
        var source = Application.Current.FindResource("UpdateAvaliableText");
        return source.ToString() ?? "Update avaliable";
      }
      catch (Exception)
      {
        return "Update avaliable";
      }
    }

    private void OnUpdateError()
    {
      _errorNavigation.Navigate();
    }

    public override void Dispose()
    {
      // Unsubscribes so a later error does not navigate away from a page that has already been
      // replaced.
      _updateService.UpdateErrorEvent -= OnUpdateError;
      base.Dispose();
    }
  }
}
