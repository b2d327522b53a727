using System.Text;

namespace Solvelia.SSLVPN.Models;

/// <summary>
/// A parsed WireGuard config. Key holds the interface's PrivateKey and Cert the peer's PublicKey;
/// the Endpoint entries are the RemoteServers of <see cref="BaseConfig"/>.
/// </summary>
public class WireguardConfig : BaseConfig
{
    /// <summary>
    /// The Address option as written, e.g. "10.0.0.2/32".
    /// </summary>
    public string Address { get; set; } = string.Empty;

    public List<string> DNS { get; set; } = [];

    public string ListenPort { get; set; } = string.Empty;

    public string MTU { get; set; } = string.Empty;

    public List<string> AllowedIPs { get; set; } = [];

    public string PersistentKeepalive { get; set; } = string.Empty;

    public string PresharedKey { get; set; } = string.Empty;

    /// <summary>
    /// True when the config held a [Solvelia VPN Client] section.
    /// </summary>
    public bool HasSolveliaSection { get; set; }

    /// <summary>
    /// Writes the config as WireGuard INI text with an [Interface] and a [Peer] section; options
    /// that are not set are left out.
    /// </summary>
    /// <param name="ignoreUnsupportedOptions">Kept for the same call as <see cref="OVPNConfig.AsString"/>; a WireGuard config holds no unsupported options.</param>
    /// <param name="maskKeys">Writes "*" in place of the private and preshared key.</param>
    public string AsString(bool ignoreUnsupportedOptions = false, bool maskKeys = false)
    {
        var sb = new StringBuilder();

        sb.Append("[Interface]\n");
        AppendOption(sb, "PrivateKey", maskKeys && Key.Length > 0 ? "*" : Key);
        AppendOption(sb, "Address", Address);
        AppendOption(sb, "DNS", string.Join(", ", DNS));
        AppendOption(sb, "MTU", MTU);
        AppendOption(sb, "ListenPort", ListenPort);

        sb.Append("\n[Peer]\n");
        AppendOption(sb, "PublicKey", Cert);
        AppendOption(sb, "PresharedKey", maskKeys && PresharedKey.Length > 0 ? "*" : PresharedKey);
        AppendOption(sb, "AllowedIPs", string.Join(", ", AllowedIPs));
        AppendOption(sb, "Endpoint", string.Join(", ", RemoteServers.Select(server => (server.Name.Contains(':') ? "[" + server.Name + "]" : server.Name) + ":" + server.Port)));
        AppendOption(sb, "PersistentKeepalive", PersistentKeepalive);

        return sb.ToString();
    }

    private static void AppendOption(StringBuilder sb, string name, string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            sb.Append(name).Append(" = ").Append(value).Append('\n');
        }
    }
}
