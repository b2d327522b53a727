/*
 * Collects the inputs gathered while creating a VPN connection, either OpenVPN or WireGuard as
 * chosen by ImportType, and turns them into a Connection. The caller first calls
 * InitializeSslVpnConfig or InitializeWgConfig, then fills the host collections and key strings,
 * and then calls ToConnection. ToConnection checks that the config and hosts for the chosen type
 * exist, copies the collections into the config and sets file references to an inline marker.
 * Dispose puts the fields back to their defaults.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Core.Aggregates;

public class ConnectionCreationObject
{
    public string ConnectionName { get; set; } = string.Empty;

    public string CaFile { get; set; } = string.Empty;

    public string PrivateKeyFile { get; set; } = string.Empty;

    public string PublicKeyFile { get; set; } = string.Empty;

    public string TlsFile { get; set; } = string.Empty;

    /// <summary>
    /// Key material is held as SecureString, and ToConnection hands copies of it to the Connection,
    /// so later resets of these properties leave an already built Connection unchanged.
    /// </summary>
    public SecureString PrivateKey { get; set; } = new();

    public SecureString PublicKey { get; set; } = new();

    public SecureString RootCa { get; set; } = new();

    public SecureString TlsCryptKey { get; set; } = new();

    public SecureString TlsAuthKey { get; set; } = new();

    public ImportTypeEnum ImportType { get; set; }

    public StaticKeyTypeEnum StaticKeyTypeEnum { get; set; }

    /// <summary>
    /// The four collections are get-only, so their contents change but the instances never do;
    /// ToConnection snapshots them into lists, so edits made afterwards do not reach the built
    /// config.
    /// </summary>
    public ObservableCollection<RemoteServer> RemoteServers { get; } = new();

    public ObservableCollection<RemoteServer> EndpointServers { get; } = new();

    public ObservableCollection<RemoteServer> AllowedIps { get; } = new();

    public ObservableCollection<RemoteServer> DnsServers { get; } = new();

    public bool IsSystemConnection { get; set; }

    public OVPNConfig? SslVpnConfig { get; set; }

    public WireguardConfig? WgConfig { get; set; }

    private void ApplyRemoteHosts()
    {
        // Runs first, so nothing is copied into the config when the hosts for the chosen type are
        // empty.
        CheckRemoteHostsMissing();

        if (SslVpnConfig != null && ImportType == ImportTypeEnum.Ovpn)
        {
            SslVpnConfig.RemoteServers = RemoteServers.ToList();
        }

        if (WgConfig != null && ImportType == ImportTypeEnum.Wireguard)
        {
            WgConfig.RemoteServers = EndpointServers.ToList();
            // AllowedIps and DnsServers reuse RemoteServer entries, but only each entry's Name
            // reaches the config as a plain string.
            WgConfig.AllowedIPs = AllowedIps.Select(allowedIp => allowedIp.Name).ToList();
            WgConfig.DNS = DnsServers.Select(allowedIp => allowedIp.Name).ToList();
        }
    }

    private void CheckRemoteHostsMissing()
    {
        // Only the host list of the active import type is checked: an OpenVPN import with no
        // remote servers or a WireGuard import with no endpoints throws, and any other import type
        // passes.
        var hasSslVpnHostsMissing = RemoteServers.Count <= 0 && ImportType == ImportTypeEnum.Ovpn;
        var hasWireguardHostsMissing = EndpointServers.Count <= 0 && ImportType == ImportTypeEnum.Wireguard;

        if (hasSslVpnHostsMissing || hasWireguardHostsMissing)
        {
            throw new InvalidOperationException("Missing remote hosts.");
        }
    }

    /// <summary>
    /// Must run before ToConnection for an OpenVPN import, or CheckMissingConfigs throws; calling
    /// it again replaces any earlier config, edits included, with these fixed defaults.
    /// </summary>
    public void InitializeSslVpnConfig()
    {
        SslVpnConfig = new OVPNConfig
        {
            Dev = "tun",
            TunMtu = 1500,
            LinkMtu = 0,
            Verb = 3,
            Ping = 10,
            PingRestart = 5,
            ConnectRetry = 5,
            RedirectGateway = string.Empty,
            Cipher = "AES-128-CBC",
            Auth = "SHA256"
        };
    }

    public void InitializeWgConfig()
    {
        // Needed before ToConnection for a WireGuard import, or CheckMissingConfigs throws.
        WgConfig = new WireguardConfig();
    }

    public Connection ToConnection()
    {
        // Configs are checked before ApplyRemoteHosts writes into them, and both checks throw
        // before any marker is set or a Connection is built.
        CheckMissingConfigs();
        ApplyRemoteHosts();

        if (SslVpnConfig != null && ImportType == ImportTypeEnum.Ovpn)
        {
            // The certificate and key entries are set to the inline marker instead of a file path,
            // whatever they held before.
            SslVpnConfig.Ca = "[inline]";
            SslVpnConfig.Key = "[inline]";
            SslVpnConfig.Cert = "[inline]";
        }

        // Unlike the block above, these two checks ignore ImportType: any non-empty TLS crypt or
        // auth value becomes the marker, and a null config skips both.
        if (!string.IsNullOrEmpty(SslVpnConfig?.TlsCrypt))
        {
            SslVpnConfig.TlsCrypt = "[inline]";
        }

        if (!string.IsNullOrEmpty(SslVpnConfig?.TlsAuth))
        {
            SslVpnConfig.TlsAuth = "[inline]";
        }

        // Each call builds a new Connection with a fresh GUID; any import type other than Ovpn
        // gets WgConfig as its config.
        return new Connection
        {
            Id = Guid.NewGuid().ToString(),
            ImportType = ImportType,
            IsSystemConnection = IsSystemConnection,
            Name = ConnectionName,
            Config = ImportType == ImportTypeEnum.Ovpn ? SslVpnConfig! : WgConfig,
            RootCa = RootCa.Copy(),
            PrivateKey = PrivateKey.Copy(),
            PublicKey = PublicKey.Copy(),
            TlsCryptKey = TlsCryptKey.Copy(),
            TlsAuthKey = TlsAuthKey.Copy()
        };
    }

    private void CheckMissingConfigs()
    {
        if (SslVpnConfig == null && ImportType == ImportTypeEnum.Ovpn)
        {
            throw new ArgumentNullException("Missing ssl vpn config");
        }

        if (WgConfig == null && ImportType == ImportTypeEnum.Wireguard)
        {
            throw new ArgumentNullException("Missing wireguard configs");
        }
    }


    /// <summary>
    /// ImportType returns to Ovpn, collections are emptied and both configs are dropped; each
    /// SecureString property gets a fresh empty instance rather than being cleared, so copies
    /// already passed to a Connection stay intact.
    /// </summary>
    public void Dispose()
    {
        ImportType = ImportTypeEnum.Ovpn;
        ConnectionName = string.Empty;
        RemoteServers.Clear();
        EndpointServers.Clear();
        AllowedIps.Clear();
        DnsServers.Clear();
        CaFile = string.Empty;
        PrivateKeyFile = string.Empty;
        PublicKeyFile = string.Empty;
        SslVpnConfig = null;
        WgConfig = null;

        PrivateKey = new SecureString();
        PublicKey = new SecureString();
        RootCa = new SecureString();
        TlsAuthKey = new SecureString();
        TlsCryptKey = new SecureString();
    }
}
