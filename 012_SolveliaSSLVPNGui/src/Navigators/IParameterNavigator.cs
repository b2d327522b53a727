namespace Solvelia.SSLVPN.Gui.Navigators;

/// <summary>
/// Represents an interface for navigating to a stored viewmodels with a parameter.
/// </summary>
/// <typeparam name="TParameter">The type of the parameter used for navigation.</typeparam>
public interface IParameterNavigator<TParameter>
{
  /// <summary>
  /// Navigates to a different location within the application passed with a parameter.
  /// </summary>
  /// <param name="parameter">The parameter to be passed during navigation.</param>
  void Navigate(TParameter parameter);
}
