/*
 * View model for the shared page layout: it wraps one page view model as Content and derives a
 * header key from the update service's current status.
 */
using System.Windows;
using Solvelia.AutoUpdater.Core.Models;
using Solvelia.AutoUpdater.Core.Services;
using Solvelia.AutoUpdater.GUI.Pages;
using Solvelia.AutoUpdater.GUI.Pages.Error;
using Solvelia.AutoUpdater.GUI.Pages.Progress;
using Solvelia.AutoUpdater.GUI.Pages.Start;

namespace Solvelia.AutoUpdater.GUI.Layouts
{
  internal class MainLayoutVm : BaseVm
  {
    private readonly IUpdateService _updateService;

    public BaseVm Content { get; set; }

    /// <summary>
    /// Read from the current status on each access; unlisted statuses fall back to "Update-Status".
    /// For example, Checking gives "Update-Check".
    /// </summary>
    public string Header => _updateService.CurrentUpdaterStatus switch
    {
      UpdaterStatus.UpdateAvaliable => "Update-Avaliable",
      UpdaterStatus.UpToDate => "Up-To-Date",
      UpdaterStatus.Error => "Update-Error",
      UpdaterStatus.Success => "Update-Success",
      UpdaterStatus.Checking => "Update-Check",
      _ => "Update-Status"
    };

    public MainLayoutVm(IUpdateService updateService, BaseVm content)
    {
      Content = content;
      _updateService = updateService;
    }

    /// <summary>
    /// Disposes the wrapped page first, so its event subscriptions end when the layout is replaced.
    /// </summary>
    public override void Dispose()
    {
      Content.Dispose();
      base.Dispose();
    }
  }
}
