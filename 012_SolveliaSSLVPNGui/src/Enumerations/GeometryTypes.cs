namespace Solvelia.SSLVPN.Gui.Enumerations;

/// <summary>
/// The misspelled member names are used as they stand; renaming them breaks every place that looks
/// a geometry up by name.
/// </summary>
public enum GeometryTypes
{
  /// <summary>
  /// The collape command geomerty.
  /// </summary>
  CollapeCommandGeomerty,

  /// <summary>
  /// The expand command geomerty.
  /// </summary>
  ExpandCommandGeomerty,

  /// <summary>
  /// The connect on startup geometry.
  /// </summary>
  ConnectOnStartupGeometry,

  /// <summary>
  /// The auto connect geometry.
  /// </summary>
  AutoConnectGeometry,

  /// <summary>
  /// The system geometry.
  /// </summary>
  SystemGeometry,

  /// <summary>
  /// The credetials geometry.
  /// </summary>
  CredetialsGeometry,

  /// <summary>
  /// The ssl vpn geometry.
  /// </summary>
  SslVpnGeometry,

  /// <summary>
  /// The wireguard geometry.
  /// </summary>
  WireguardGeometry,

  /// <summary>
  /// The pre logon geometry.
  /// </summary>
  PreLogonGeometry,

  /// <summary>
  /// The asc geometry.
  /// </summary>
  AscGeometry,

  /// <summary>
  /// The input numeric geometry.
  /// </summary>
  InputNumericGeometry,
}
