namespace Solvelia.SSLVPN.Gui.Enumerations;

/// <summary>
/// Represents the type of PIN creation.
/// </summary>
public enum PinCreationTypes
{
  /// <summary>
  /// Represents the type of PIN creation as "Create".
  /// </summary>
  Create,

  /// <summary>
  /// Represents the submission type for a pin creation.
  /// </summary>
  Submit
}
