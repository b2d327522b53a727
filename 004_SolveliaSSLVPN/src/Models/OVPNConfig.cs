using System.Text;

namespace Solvelia.SSLVPN.Models;

/// <summary>
/// A parsed OpenVPN config: one property per option that ConfigValidation accepts, named as
/// OVPNConfigExtension.OptionToProperty maps the option ("tun-mtu" to TunMtu). Cert and Key come
/// from <see cref="BaseConfig"/>. A value of 0 or an empty string means "not set".
/// </summary>
public class OVPNConfig : BaseConfig
{
    public string Ca { get; set; } = string.Empty;
    public int TunMtu { get; set; }
    public int LinkMtu { get; set; }
    public int Verb { get; set; }
    public int KeyMethod { get; set; }
    public int ConnectRetry { get; set; }
    public int ConnectRetryMax { get; set; }
    public int Ping { get; set; }
    public int PingRestart { get; set; }
    public int MaxRekeyingTime { get; set; }
    public int WakeupTime { get; set; }
    public int PushContinuation { get; set; }
    public int ResolveRetry { get; set; }
    public int HibernateTime { get; set; }
    public string Dev { get; set; } = string.Empty;
    public string DevType { get; set; } = string.Empty;
    public string Proto { get; set; } = string.Empty;
    public string Cipher { get; set; } = string.Empty;
    public string DataCiphers { get; set; } = string.Empty;
    public string Auth { get; set; } = string.Empty;

    /// <summary>
    /// A file path, or "auth-user-pass" when the option has no argument.
    /// </summary>
    public string AuthUserPass { get; set; } = string.Empty;
    public string RouteGateway { get; set; } = string.Empty;
    public string TlsCrypt { get; set; } = string.Empty;
    public string TlsAuth { get; set; } = string.Empty;
    public string DhcpOption { get; set; } = string.Empty;
    public string Ifconfig { get; set; } = string.Empty;
    public string IfconfigIpv6 { get; set; } = string.Empty;
    public string Route { get; set; } = string.Empty;
    public string RouteIpv6 { get; set; } = string.Empty;

    /// <summary>
    /// The option's arguments, or "1" when it had none.
    /// </summary>
    public string RedirectGateway { get; set; } = string.Empty;
    public string RemoteCertTls { get; set; } = string.Empty;
    public string RemoteCertKu { get; set; } = string.Empty;
    public string RemoteCertEku { get; set; } = string.Empty;
    public string PeerInfoIVProd { get; set; } = string.Empty;
    public string PeerInfoIVVer { get; set; } = string.Empty;

    /// <summary>
    /// Lines starting with '#', kept as read.
    /// </summary>
    public List<string> CommentedLines { get; set; } = [];

    /// <summary>
    /// Lines whose option the validator does not know, kept without line endings.
    /// </summary>
    public List<string> UnsupportedOptions { get; set; } = [];

    /// <summary>
    /// Writes the config back as OpenVPN text, one option per line in the validator's order.
    /// PEM values are written as inline blocks; paths and "[inline]" markers as arguments.
    /// </summary>
    /// <param name="ignoreUnsupportedOptions">Leaves out the options the validator did not know.</param>
    public string AsString(bool ignoreUnsupportedOptions = false)
    {
        var sb = new StringBuilder();

        AppendCert(sb, "ca", Ca);
        AppendCert(sb, "cert", Cert);
        AppendCert(sb, "key", Key);
        foreach (var server in RemoteServers)
        {
            sb.AppendLine($"remote {server.Name} {server.Port} {server.Protocol}".TrimEnd());
        }
        AppendInt(sb, "tun-mtu", TunMtu);
        AppendInt(sb, "link-mtu", LinkMtu);
        AppendInt(sb, "verb", Verb);
        AppendInt(sb, "key-method", KeyMethod);
        AppendInt(sb, "connect-retry", ConnectRetry);
        AppendInt(sb, "connect-retry-max", ConnectRetryMax);
        AppendInt(sb, "ping", Ping);
        AppendInt(sb, "ping-restart", PingRestart);
        AppendInt(sb, "max-rekeying-time", MaxRekeyingTime);
        AppendInt(sb, "wakeup-time", WakeupTime);
        AppendInt(sb, "push-continuation", PushContinuation);
        AppendInt(sb, "resolve-retry", ResolveRetry);
        AppendInt(sb, "hibernate-time", HibernateTime);
        AppendString(sb, "dev", Dev);
        AppendString(sb, "dev-type", DevType);
        AppendString(sb, "proto", Proto);
        AppendString(sb, "cipher", Cipher);
        AppendString(sb, "data-ciphers", DataCiphers);
        AppendString(sb, "auth", Auth);
        if (!string.IsNullOrEmpty(AuthUserPass))
        {
            sb.AppendLine(AuthUserPass == "auth-user-pass" ? AuthUserPass : "auth-user-pass " + AuthUserPass);
        }
        AppendString(sb, "route-gateway", RouteGateway);
        AppendCert(sb, "tls-crypt", TlsCrypt);
        AppendCert(sb, "tls-auth", TlsAuth);
        AppendString(sb, "dhcp-option", DhcpOption);
        AppendString(sb, "ifconfig", Ifconfig);
        AppendString(sb, "ifconfig-ipv6", IfconfigIpv6);
        AppendString(sb, "route", Route);
        AppendString(sb, "route-ipv6", RouteIpv6);
        if (!string.IsNullOrEmpty(RedirectGateway))
        {
            sb.AppendLine(RedirectGateway == "1" ? "redirect-gateway" : "redirect-gateway " + RedirectGateway);
        }
        AppendString(sb, "remote-cert-tls", RemoteCertTls);
        AppendString(sb, "remote-cert-ku", RemoteCertKu);
        AppendString(sb, "remote-cert-eku", RemoteCertEku);
        AppendString(sb, "peerinfo-IV_PROD", PeerInfoIVProd);
        AppendString(sb, "peerinfo-IV_VER", PeerInfoIVVer);

        if (!ignoreUnsupportedOptions)
        {
            foreach (var option in UnsupportedOptions)
            {
                sb.AppendLine(option);
            }
        }

        return sb.ToString();
    }

    private static void AppendString(StringBuilder sb, string option, string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            sb.AppendLine(option + " " + value);
        }
    }

    private static void AppendInt(StringBuilder sb, string option, int value)
    {
        if (value != 0)
        {
            sb.AppendLine(option + " " + value);
        }
    }

    private static void AppendCert(StringBuilder sb, string option, string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return;
        }

        if (value.StartsWith("-----BEGIN"))
        {
            sb.AppendLine($"<{option}>");
            sb.Append(value.EndsWith('\n') ? value : value + "\n");
            sb.AppendLine($"</{option}>");
            return;
        }

        sb.AppendLine(option + " " + value.TrimEnd('\n'));
    }
}
