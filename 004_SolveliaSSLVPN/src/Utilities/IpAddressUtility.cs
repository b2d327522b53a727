using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;

namespace Solvelia.SSLVPN.Utilities;

/// <summary>
/// Parses endpoints written as "host:port" or "address:port" and looks up the public address.
/// </summary>
public static class IpAddressUtility
{
    /// <summary>
    /// The device's public address as the lookup service reports it; empty on any failure.
    /// </summary>
    public static async Task<string> GetPublicIPAsync()
    {
        try
        {
            using var httpClient = new HttpClient();
            return (await httpClient.GetStringAsync("https://checkip.example/")).Trim();
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// True when the input, without its port, is a DNS host name rather than an address.
    /// </summary>
    public static bool IsFQDN(string input)
    {
        return !TryParseIPAddress(input, out _, out _) && TryParseFQDN(input, out _, out _);
    }

    /// <summary>
    /// Splits "host" or "host:port" into the host name and the port (null when none is given).
    /// </summary>
    public static bool TryParseFQDN(string input, out string? fqdn, out int? port)
    {
        fqdn = null;
        port = null;

        var parts = input.Trim().Split(':');
        if (parts.Length > 2)
        {
            return false;
        }

        if (parts.Length == 2)
        {
            if (!int.TryParse(parts[1], out var parsedPort) || parsedPort < 0 || parsedPort > IPEndPoint.MaxPort)
            {
                return false;
            }
            port = parsedPort;
        }

        if (Uri.CheckHostName(parts[0]) != UriHostNameType.Dns)
        {
            port = null;
            return false;
        }

        fqdn = parts[0];
        return true;
    }

    /// <summary>
    /// Reads "address", "address:port", or "[v6-address]:port"; the port is 0 when none is given.
    /// </summary>
    public static bool TryParseIPAddress(string input, [NotNullWhen(true)] out IPAddress? ipAddress, out int port)
    {
        ipAddress = null;
        port = 0;

        if (!IPEndPoint.TryParse(input.Trim(), out var endPoint))
        {
            return false;
        }

        ipAddress = endPoint.Address;
        port = endPoint.Port;
        return true;
    }
}
