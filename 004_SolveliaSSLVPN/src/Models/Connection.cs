using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Utilities;
using Solvelia.SSLVPN.Workaround;

namespace Solvelia.SSLVPN.Models;

/// <summary>
/// A VPN connection with its secrets, as the client and the service hold it in memory.
/// </summary>
public class Connection : BaseConnection
{
    public Connection()
    {
    }

    /// <summary>
    /// Copies every value; the secrets are copied into new SecureStrings, the config and the
    /// lists are shared.
    /// </summary>
    public Connection(Connection other)
    {
        Config = other.Config;
        ImportType = other.ImportType;
        Status = other.Status;
        RootCa = other.RootCa?.Copy()!;
        PublicKey = other.PublicKey?.Copy()!;
        PrivateKey = other.PrivateKey?.Copy()!;
        Id = other.Id;
        Name = other.Name;
        IsCloudControlled = other.IsCloudControlled;
        IsSystemConnection = other.IsSystemConnection;
        IsDeactivated = other.IsDeactivated;
        ConnectOnStartup = other.ConnectOnStartup;
        AutoReconnect = other.AutoReconnect;
        PreLogon = other.PreLogon;
        IsFavorite = other.IsFavorite;
        ExcludedSSIDs = other.ExcludedSSIDs;
        ExcludedIPs = other.ExcludedIPs;
        Context = other.Context;
        Version = other.Version;
        HasUserName = other.HasUserName;
        HasUserPass = other.HasUserPass;
        UserName = other.UserName?.Copy();
        UserPass = other.UserPass?.Copy();
        Pin = other.Pin?.Copy();
        ForcePin = other.ForcePin;
        TlsCryptKey = other.TlsCryptKey?.Copy();
        TlsAuthKey = other.TlsAuthKey?.Copy();
    }

    /// <summary>
    /// Converts the connection into its stored form with every value as plain text; the inverse of
    /// <see cref="ConnectionDTO.ToConnection"/>.
    /// </summary>
    public ConnectionDTO ToDTO()
    {
        return new ConnectionDTO
        {
            Id = Id,
            Name = Name,
            Config = JsonConvert.SerializeObject(Config),
            RootCa = RootCa.ConvertToUnsecureString(),
            PublicKey = PublicKey.ConvertToUnsecureString(),
            PrivateKey = PrivateKey.ConvertToUnsecureString(),
            IsSystemConnection = IsSystemConnection.ToString(),
            IsCloudControlled = IsCloudControlled.ToString(),
            IsDeactivated = IsDeactivated.ToString(),
            IsFavorite = IsFavorite.ToString(),
            ConnectOnStartup = ConnectOnStartup.ToString(),
            AutoReconnect = AutoReconnect.ToString(),
            PreLogon = PreLogon.ToString(),
            UserName = UserName.ConvertToUnsecureString(),
            UserPass = UserPass.ConvertToUnsecureString(),
            Pin = Pin.ConvertToUnsecureString(),
            ForcePin = ForcePin.ToString(),
            ImportType = ImportType.ToString(),
            ExcludedSSIDs = JsonConvert.SerializeObject(ExcludedSSIDs),
            ExcludedIPs = JsonConvert.SerializeObject(ExcludedIPs),
            Context = JsonConvert.SerializeObject(Context),
            Version = Version,
            TlsCryptKey = TlsCryptKey.ConvertToUnsecureString(),
            TlsAuthKey = TlsAuthKey.ConvertToUnsecureString()
        };
    }

    /// <summary>
    /// Converts the connection into the form sent over the pipe, with the secrets as copies in
    /// SecureStrings.
    /// </summary>
    public ConnectionSafeDTO ToSafeDTO()
    {
        return new ConnectionSafeDTO
        {
            Id = Id,
            Name = Name,
            Config = JsonConvert.SerializeObject(Config),
            RootCa = RootCa?.Copy(),
            PublicKey = PublicKey?.Copy(),
            PrivateKey = PrivateKey?.Copy(),
            IsSystemConnection = IsSystemConnection.ToString(),
            IsCloudControlled = IsCloudControlled.ToString(),
            IsDeactivated = IsDeactivated.ToString(),
            IsFavorite = IsFavorite.ToString(),
            ConnectOnStartup = ConnectOnStartup.ToString(),
            AutoReconnect = AutoReconnect.ToString(),
            PreLogon = PreLogon.ToString(),
            UserName = UserName?.Copy(),
            UserPass = UserPass?.Copy(),
            Pin = Pin?.Copy(),
            ForcePin = ForcePin.ToString(),
            ImportType = ImportType.ToString(),
            ExcludedSSIDs = [.. ExcludedSSIDs],
            ExcludedIPs = [.. ExcludedIPs],
            Context = JsonConvert.SerializeObject(Context),
            Version = Version,
            TlsCryptKey = TlsCryptKey?.Copy(),
            TlsAuthKey = TlsAuthKey?.Copy()
        };
    }

    /// <summary>
    /// The connection's state without any secret, as the GUI reports it to the service and the
    /// service to the cloud.
    /// </summary>
    public ConnectionInformationDTO ToInformationDTO()
    {
        return new ConnectionInformationDTO
        {
            Id = Id,
            Name = Name,
            ImportType = ImportType,
            Status = Status,
            LastConnect = Context.LastConnect,
            LastStatusChange = Context.LastStatusChange,
            LastErrorText = Context.LastErrorText,
            IsSystemConnection = IsSystemConnection,
            IsCloudControlled = IsCloudControlled,
            IsDeactivated = IsDeactivated,
            IsFavorite = IsFavorite,
            ConnectOnStartup = ConnectOnStartup,
            AutoReconnect = AutoReconnect,
            PreLogon = PreLogon,
            RemoteServers = Config?.RemoteServers.Select(server => new RemoteServer { IP = server.IP, Name = server.Name, Port = server.Port, Protocol = server.Protocol }).ToList() ?? []
        };
    }

    /// <summary>
    /// Takes line breaks out of the password: the password goes into the config's inline
    /// &lt;auth-user-pass&gt; block as one line, where a line break would end it early.
    /// </summary>
    public void EscapePassword()
    {
        var password = UserPass.ConvertToUnsecureString();
        if (password.IndexOfAny(['\r', '\n']) < 0)
        {
            return;
        }

        UserPass = password.Replace("\r", string.Empty).Replace("\n", string.Empty).ConvertToSecureString();
    }

    /// <summary>
    /// Writes the complete OpenVPN config, with certificates, keys and credentials inline, into
    /// native memory for the OpenVPN library. The caller frees it with FreeAndZeroMemory.
    /// </summary>
    public void GetUnmanagedConfig(ref UnmanagedConfig unmanagedConfig)
    {
        WriteUnmanaged(BuildOvpnConfigString(withCredentials: true), ref unmanagedConfig);
    }

    /// <summary>
    /// Writes the complete WireGuard config, with the keys, into native memory for the WireGuard
    /// wrapper. The caller frees it with FreeAndZeroMemory.
    /// </summary>
    public void GetUnmanagedWgConfig(ref UnmanagedConfig unmanagedConfig)
    {
        WriteUnmanaged(BuildWgConfigString(), ref unmanagedConfig);
    }

    /// <summary>
    /// The OpenVPN config text. Options whose value is "[inline]" get their content from the
    /// connection's secrets as inline blocks.
    /// </summary>
    /// <param name="withCredentials">Adds the user name and password as an inline &lt;auth-user-pass&gt; block.</param>
    internal string BuildOvpnConfigString(bool withCredentials)
    {
        var config = Config as OVPNConfig ?? new OVPNConfig();
        var sb = new StringBuilder(config.AsString());

        AppendInlineBlock(sb, "ca", config.Ca, RootCa);
        AppendInlineBlock(sb, "cert", config.Cert, PublicKey);
        AppendInlineBlock(sb, "key", config.Key, PrivateKey);
        AppendInlineBlock(sb, "tls-crypt", config.TlsCrypt, TlsCryptKey);
        AppendInlineBlock(sb, "tls-auth", config.TlsAuth, TlsAuthKey);

        if (withCredentials && config.AuthUserPass == "auth-user-pass" && UserName?.Length > 0)
        {
            sb.Append("<auth-user-pass>\n")
              .Append(UserName.ConvertToUnsecureString()).Append('\n')
              .Append(UserPass.ConvertToUnsecureString()).Append('\n')
              .Append("</auth-user-pass>\n");
        }

        return sb.ToString();
    }

    /// <summary>
    /// The WireGuard config text: the private key, the peer's public key and the preshared key
    /// (held in RootCa) come from the connection's secrets.
    /// </summary>
    internal string BuildWgConfigString()
    {
        var stored = Config as WireguardConfig ?? new WireguardConfig();
        var config = new WireguardConfig
        {
            Key = PrivateKey.ConvertToUnsecureString(),
            Cert = PublicKey?.Length > 0 ? PublicKey.ConvertToUnsecureString() : stored.Cert,
            PresharedKey = RootCa?.Length > 0 ? RootCa.ConvertToUnsecureString() : string.Empty,
            Address = stored.Address,
            DNS = stored.DNS,
            MTU = stored.MTU,
            ListenPort = stored.ListenPort,
            AllowedIPs = stored.AllowedIPs,
            PersistentKeepalive = stored.PersistentKeepalive,
            RemoteServers = stored.RemoteServers
        };

        return config.AsString();
    }

    private static void AppendInlineBlock(StringBuilder sb, string option, string value, global::System.Security.SecureString? content)
    {
        if (value != "[inline]" || content == null || content.Length == 0)
        {
            return;
        }

        var text = content.ConvertToUnsecureString();
        sb.Append('<').Append(option).Append(">\n")
          .Append(text.EndsWith('\n') ? text : text + "\n")
          .Append("</").Append(option).Append(">\n");
    }

    private static void WriteUnmanaged(string configText, ref UnmanagedConfig unmanagedConfig)
    {
        var bytes = Encoding.UTF8.GetBytes(configText + "\0");
        try
        {
            unmanagedConfig.ConfigPtr = Marshal.AllocHGlobal(bytes.Length);
            unmanagedConfig.Length = bytes.Length;
            Marshal.Copy(bytes, 0, unmanagedConfig.ConfigPtr, bytes.Length);
        }
        finally
        {
            DataWiper.ClearByteArray(ref bytes);
        }
    }
}
