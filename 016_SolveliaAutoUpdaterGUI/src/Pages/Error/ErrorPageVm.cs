/*
 * View model for the final result page, used for both errors and successful updates: it picks a
 * header key, a result image and the last service message from the update service's current
 * status, and offers a close command.
 */
using System.Windows.Controls;
using System.Windows.Threading;
using Solvelia.AutoUpdater.Core.Models;
using Solvelia.AutoUpdater.Core.Services;
using Solvelia.AutoUpdater.GUI.Commands;
using Solvelia.AutoUpdater.GUI.Controls;

namespace Solvelia.AutoUpdater.GUI.Pages.Error
{
  internal class ErrorPageVm : BaseVm
  {
    private readonly IUpdateService _updateService;

    /// <summary>
    /// Any status other than Error or Success maps to "Update-Status".
    /// </summary>
    public string ErrorHeader => _updateService.CurrentUpdaterStatus switch
    {
      UpdaterStatus.Error => "Update-Error",
      UpdaterStatus.Success => "Update-Success",
      UpdaterStatus.UpToDate => "Update-Status",
      _ => "Update-Status"
    };

    /// <summary>
    /// A new canvas control is created on each read; only Error shows the error canvas, and every
    /// other status shows the success canvas.
    /// </summary>
    public object ImageContent => _updateService.CurrentUpdaterStatus switch
    {
      UpdaterStatus.Success => new SuccessCanvas(),
      UpdaterStatus.Error => new ErrorCanvas(),
      _ => new SuccessCanvas()
    };

    public string ErrorMessage => _updateService.LastMessage;

    public System.Windows.Input.ICommand CloseCmd { get; }

    public ErrorPageVm(IUpdateService updateService)
    {
      _updateService = updateService;
      CloseCmd = new CloseCmd();
    }

    public override void Dispose()
    {
      base.Dispose();
    }
  }
}
