namespace Solvelia.SSLVPN.Gui.Navigators;

/// <summary>
/// Represents an interface for composite navigator with navigation capabilities.
/// </summary>
public interface INavigator
{
  /// <summary>
  /// Navigates to a different location within the application.
  /// </summary>
  void Navigate();
}
