using System.Windows.Input;
using Solvelia.AutoUpdater.GUI.Navigations;

namespace Solvelia.AutoUpdater.GUI.Commands
{
  /// <summary>
  /// Shows the page of the given route.
  /// </summary>
  internal class NavigateCmd : ICommand
  {
    private readonly INavigation _navigation;

    public event EventHandler? CanExecuteChanged { add { } remove { } }

    public NavigateCmd(INavigation navigation)
    {
      _navigation = navigation;
    }

    public bool CanExecute(object? parameter) => true;

    public void Execute(object? parameter)
    {
      _navigation.Navigate();
    }
  }
}
