using System.Net;

namespace Solvelia.SSLVPN.Models;

/// <summary>
/// A remote VPN server as named in a config's remote or Endpoint option.
/// </summary>
public class RemoteServer
{
    /// <summary>
    /// The host as written in the config; diagnosis overwrites it with the resolved address.
    /// </summary>
    public string IP { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Empty when the config gives no port.
    /// </summary>
    public string Port { get; set; } = string.Empty;

    /// <summary>
    /// "tcp" or "udp"; empty when the config gives none.
    /// </summary>
    public string Protocol { get; set; } = string.Empty;

    /// <summary>
    /// Set by diagnosis when IP is a literal address; null otherwise.
    /// </summary>
    public IPAddress? ResolvedIP { get; set; }
}
