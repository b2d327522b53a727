using System.Net;
using System.Net.NetworkInformation;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Utilities;

/// <summary>
/// Checks the networks ("address/prefix") a connection is not to be started in.
/// </summary>
public static class IpAdressValidator
{
    /// <summary>
    /// The network of "address/prefix" in its written form, e.g. "192.168.1.7/24" gives
    /// "192.168.1.0/24"; empty when the text is no valid network.
    /// </summary>
    public static string TryGetValidIpAdress(string ipWithPrefix)
    {
        return IPNetwork.TryParse(ipWithPrefix.Trim(), out var network) || TryParseHostNetwork(ipWithPrefix, out network)
            ? network.ToString()
            : string.Empty;
    }

    /// <summary>
    /// True when an address of an active local interface lies in one of the connection's excluded
    /// networks.
    /// </summary>
    public static bool ContainsExcludedIP(Connection connection)
    {
        if (connection == null || connection.ExcludedIPs.Count == 0)
        {
            return false;
        }

        var networks = connection.ExcludedIPs
            .Select(ip => IPNetwork.TryParse(ip, out var network) || TryParseHostNetwork(ip, out network) ? network : (IPNetwork?)null)
            .OfType<IPNetwork>()
            .ToList();

        return NetworkInterface.GetAllNetworkInterfaces()
            .Where(networkInterface => networkInterface.OperationalStatus == OperationalStatus.Up)
            .SelectMany(networkInterface => networkInterface.GetIPProperties().UnicastAddresses)
            .Any(address => networks.Any(network => network.Contains(address.Address)));
    }

    /// <summary>
    /// IPNetwork.TryParse rejects host bits below the prefix ("192.168.1.7/24"); such input is
    /// taken as the network it lies in.
    /// </summary>
    private static bool TryParseHostNetwork(string ipWithPrefix, out IPNetwork network)
    {
        network = default;
        var parts = ipWithPrefix.Trim().Split('/');
        if (parts.Length != 2 || !IPAddress.TryParse(parts[0], out var address) || !int.TryParse(parts[1], out var prefix))
        {
            return false;
        }

        var maxPrefix = address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? 128 : 32;
        if (prefix < 0 || prefix > maxPrefix)
        {
            return false;
        }

        var bytes = address.GetAddressBytes();
        for (var bit = prefix; bit < bytes.Length * 8; bit++)
        {
            bytes[bit / 8] &= (byte)~(0x80 >> (bit % 8));
        }

        network = new IPNetwork(new IPAddress(bytes), prefix);
        return true;
    }
}
