using System.Windows.Input;
using Solvelia.AutoUpdater.Core.Services;

namespace Solvelia.AutoUpdater.GUI.Commands
{
  /// <summary>
  /// Opens the changelog page through the update service, which checks the URL first.
  /// </summary>
  internal class LinkCmd : ICommand
  {
    private readonly IUpdateService _updateService;

    public event EventHandler? CanExecuteChanged { add { } remove { } }

    public LinkCmd(IUpdateService updateService)
    {
      _updateService = updateService;
    }

    public bool CanExecute(object? parameter) => true;

    public async void Execute(object? parameter)
    {
      await _updateService.OpenChanglogUrl(_updateService.ChanglogUrl ?? string.Empty);
    }
  }
}
