namespace Solvelia.SSLVPN.Gui.Enumerations;

/// <summary>
/// The languagetypes.
/// </summary>
public enum LanguageTypes
{
  /// <summary>
  /// The deutsch.
  /// </summary>
  Deutsch,

  /// <summary>
  /// The english.
  /// </summary>
  English,

  /// <summary>
  /// The system.
  /// </summary>
  System
}
