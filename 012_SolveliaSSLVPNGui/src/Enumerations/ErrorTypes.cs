namespace Solvelia.SSLVPN.Gui.Enumerations;

public enum ErrorTypes
{
  /// <summary>
  /// The request is successful.
  /// </summary>
  ERROR_SUCCESS,

  /// <summary>
  /// The request has a user-defined/defined warning.
  /// </summary>
  ERROR_WARNING,

  /// <summary>
  /// The request has a user-defined/defined error.
  /// </summary>
  ERROR_FAILURE,

  /// <summary>
  /// The error type is unknown
  /// </summary>
  ERROR_UNKNOWN,
  /// <summary>
  /// The close variants keep the warning and failure levels and also mark the message as closing.
  /// </summary>
  ERROR_WARNING_CLOSE,
  ERROR_FAILURE_CLOSE,
  ERROR_INVALID_CERT,
  ERROR_INVALID_KEY
}
