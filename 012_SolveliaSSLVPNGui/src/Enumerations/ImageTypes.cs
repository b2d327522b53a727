/*
 * Four tunnel-state constants numbered zero to three; CONNECTION_TUNNEL_CONNECTED is the default.
 */
namespace Solvelia.SSLVPN.Gui.Enumerations;

public enum ImageTypes
{
  CONNECTION_TUNNEL_CONNECTED,
  CONNECTION_TUNNEL_DISCONNECTED,
  CONNECTION_TUNNEL_CONNECTING,
  CONNECTION_TUNNEL_FAILED
}
