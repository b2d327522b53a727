namespace Solvelia.SSLVPN.Models.Nrpt;

/// <summary>
/// A connected VPN's interface and DNS servers, sent by the client so the service can register a
/// rule for the connection's DNS suffix.
/// </summary>
public class NrptConnectionObject(string connectionId, string interfaceName, string interfaceGuid, List<string> ipAddresses, string dnsSuffix)
{
    public string ConnectionId { get; set; } = connectionId;
    public string InterfaceName { get; set; } = interfaceName;
    public string InterfaceGuid { get; set; } = interfaceGuid;

    /// <summary>
    /// The DNS servers of the VPN interface.
    /// </summary>
    public List<string> IPAddresses { get; set; } = ipAddresses;

    /// <summary>
    /// The suffix with a leading dot, e.g. ".corp.local".
    /// </summary>
    public string DnsSuffix { get; set; } = dnsSuffix;
}
