namespace Solvelia.SSLVPN.Gui.Enumerations;

/// <summary>
/// Contains cloud related strings for the GUI.
/// This is only available in English.
/// </summary>
public enum CloudStrings
{
  /// <summary>
  /// These members carry English-only status and enrollment texts, so no translation lookup applies
  /// to them.
  /// </summary>
  NEW_ENROLLMENT,
  OVERRIDE_ENROLLMENT,
  COMMAND_NOT_EXECUTED,
  STATUS_CONNECTED,
  STATUS_DISCONNECTED,
  STATUS_RECONNECTING,
  STATUS_DATA_RECEIVED,
  STATUS_EXCEPTION,
  ENROLLMENT_ACTIVE,
  ENROLLMENT_INACTIVE,
  PUBLIC_IP_EMPTY,
  CLIENT_UNENROLLED,
  PROFILE_NOT_USED,
}
