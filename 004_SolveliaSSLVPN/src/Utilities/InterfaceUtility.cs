/*
 * Reports whether an IPv4 address string already belongs to a local network interface by walking
 * the unicast addresses of each interface.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Solvelia.SSLVPN.Utilities;

public static class InterfaceUtility
{
    public static bool RequestedIPAlreadyExists(string ipToCheck)
    {
        var addresses = NetworkInterface.GetAllNetworkInterfaces();

        foreach (var addr in addresses)
        {
            foreach (var ip in addr.GetIPProperties().UnicastAddresses)
            {
                if (ip.Address.AddressFamily is not AddressFamily.InterNetwork)
                    continue;

                // This is a plain ordinal string match, so no CIDR suffix or whitespace is
                // stripped here.
                if (ip.Address.ToString().Equals(ipToCheck))
                    return true;
            }
        }

        return false;
    }
}
