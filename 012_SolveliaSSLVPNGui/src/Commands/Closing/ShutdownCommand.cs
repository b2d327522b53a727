using System.Windows;

namespace Solvelia.SSLVPN.Gui.Commands.Closing;

/// <summary>
/// Internal class representing a command to shut down the application.
/// </summary>
internal class ShutdownCommand : BaseCommand
{
  /// <summary>
  /// Shuts down the application.
  /// </summary>
  /// <param name="parameter">The parameter.</param>
  public override void Execute(object? parameter)
  {
    // This ends the WPF application from the current dispatcher, which runs the usual exit events
    // before the process stops.
    Application.Current.Shutdown();
  }
}
