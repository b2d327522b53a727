using System.Net;
using System.Net.Sockets;
using Solvelia.SSLVPN.Common;
using Solvelia.SSLVPN.Core.Validation;

namespace Solvelia.SSLVPN.Gui.Extensions;

/// <summary>
/// Text helpers of the GUI: resource lookup, file names, numbers, and the checks of names,
/// hosts and addresses typed by the user.
/// </summary>
public static class StringExtension
{
    /// <summary>
    /// The string resource of the key; see <see cref="ApplicationResourceExtension.GetString"/>.
    /// </summary>
    public static string GetString(this string key)
    {
        return ApplicationResourceExtension.GetString(key);
    }

    /// <summary>
    /// The number in the text, or 0 when it holds none.
    /// </summary>
    public static int TryParseToInt(this string value)
    {
        return int.TryParse(value, out var number) ? number : 0;
    }

    public static string GetFileNameWithExtension(this string path)
    {
        return Path.GetFileName(path);
    }

    public static string GetFileNameWithoutExtension(this string path)
    {
        return Path.GetFileNameWithoutExtension(path);
    }

    /// <summary>
    /// Throws when the text holds a character outside ASCII.
    /// </summary>
    public static void ValidateASCII(this string value)
    {
        if (value.Any(character => character > sbyte.MaxValue))
        {
            throw new ArgumentException($"'{value}' contains non-ASCII characters");
        }
    }

    /// <summary>
    /// Throws when the text cannot be a Windows file or folder name: empty, a character Windows
    /// forbids, a trailing dot or space, or a reserved device name.
    /// </summary>
    public static void ValidateWindowsConventions(this string value)
    {
        if (!Validator.IsWindowsConformName(value))
        {
            throw new ArgumentException($"'{value}' is no valid Windows name");
        }
    }

    /// <summary>
    /// True for an IP address or a well-formed host name.
    /// </summary>
    public static bool IsValidHostName(this string value)
    {
        return !string.IsNullOrWhiteSpace(value) && Uri.CheckHostName(value.Trim()) != UriHostNameType.Unknown;
    }

    /// <summary>
    /// Null when the entry is neither an IP address nor a host name; true for an IP address or a
    /// host name that resolves; false for a host name that does not resolve.
    /// </summary>
    public static bool? IsValidDNS(this string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        var entry = value.Trim();
        if (IPAddress.TryParse(entry, out _))
        {
            return true;
        }

        if (Uri.CheckHostName(entry) != UriHostNameType.Dns)
        {
            return null;
        }

        try
        {
            return Dns.GetHostAddresses(entry).Length > 0;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    /// <summary>
    /// True for an address with its prefix length, such as "10.0.0.0/8" or "fd00::/64".
    /// </summary>
    public static bool IsValidIPwithCIDR(this string value)
    {
        var parts = value.Trim().Split('/');
        return parts.Length == 2 && ConfigValidation.IsValidIp(parts[0]) && ConfigValidation.IsValidCIDR(parts[1]);
    }
}
