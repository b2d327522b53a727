/*
 * Nine internal constants numbered zero to eight in declaration order.
 */
namespace Solvelia.SSLVPN.Gui.Enumerations;

/// <summary>
/// The trayicon strings.
/// </summary>
internal enum TrayIconString
{
  /// <summary>
  /// TRAYICON_APP_HIDDEN is zero, so default(TrayIconString) equals it.
  /// </summary>
  TRAYICON_APP_HIDDEN,
  TRAYICON_CONNECTION_CONNECTED,
  TRAYICON_CONNECTION_CONNECTING,
  TRAYICON_CONNECTION_DISCONNECTED,
  TRAYICON_CONNECTION_FAILED,
  TRAYICON_CLOUD_CONNECTED,
  TRAYICON_CLOUD_DISCONNECTED,
  TRAYICON_APP_CLOSE,
  TRAYICON_APP_SHOW_WINDOW,
}
