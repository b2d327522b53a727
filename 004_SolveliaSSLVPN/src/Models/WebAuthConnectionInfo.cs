using Solvelia.SSLVPN.DTOs;

namespace Solvelia.SSLVPN.Models;

/// <summary>
/// A browser sign-in the VPN server asked for: the address to open and the connection it is for.
/// </summary>
public class WebAuthConnectionInfo
{
    public string? Url { get; set; }
    public ConnectionInformationDTO? Connection { get; set; }
}
