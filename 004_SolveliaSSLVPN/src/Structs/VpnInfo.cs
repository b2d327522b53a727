namespace Solvelia.SSLVPN.Structs;

/// <summary>
/// Holds one adapter's name, interface index, IPv4 and IPv6 addresses, Wintun version and LUID
/// value in public fields; as a struct, assignment copies all six.
/// </summary>
public struct VpnInfo
{
    public string DevName;
    public int IfIndex;
    public string Ipv4;
    public string Ipv6;
    public int WintunVersion;
    public ulong LuidValue;
}
