using System.Windows;
using System.Windows.Input;

namespace Solvelia.AutoUpdater.GUI.Commands
{
  /// <summary>
  /// Closes the main window, which ends the app (see MainWindow).
  /// </summary>
  internal class CloseCmd : ICommand
  {
    public event EventHandler? CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object? parameter) => true;

    public void Execute(object? parameter)
    {
      Application.Current.MainWindow?.Close();
    }
  }
}
