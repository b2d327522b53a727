using System.Security;
using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Models;

/// <summary>
/// Defines a base connection
/// </summary>
public class BaseConnection
{
    /// <summary>
    /// Configuration settings for the connection. See <see cref="BaseConfig"/>
    /// </summary>
    public BaseConfig? Config { get; set; }

    /// <summary>
    /// The connection type
    /// </summary>
    public ImportTypeEnum ImportType { get; set; }

    /// <summary>
    /// The current connection status
    /// </summary>
    public Enumerations.Connection.ConnectionStatus Status { get; set; } = Enumerations.Connection.ConnectionStatus.Disconnected;

    /// <summary>
    /// The root signing authority
    /// </summary>
    public SecureString RootCa { get; set; }

    /// <summary>
    /// A public key for the connection
    /// </summary>
    public SecureString PublicKey { get; set; }

    /// <summary>
    /// The private key for the connection
    /// </summary>
    public SecureString PrivateKey { get; set; }

    /// <summary>
    /// Casts Config to OVPNConfig for every type except Wireguard; a config of another non-OVPN
    /// type would make the cast throw.
    /// </summary>
    public bool HasAuthUserPass =>
        ImportType != ImportTypeEnum.Wireguard && !string.IsNullOrEmpty(((OVPNConfig?)Config)?.AuthUserPass);

    /// <summary>
    /// True only when AuthUserPass names an existing file; File.Exists returns false for a null
    /// path, so a missing config gives false.
    /// </summary>
    public bool HasAuthUserPassFile =>
        ImportType != ImportTypeEnum.Wireguard && File.Exists(((OVPNConfig?)Config)?.AuthUserPass);


    /// <summary>
    /// Universally unique identifier of the connection
    /// </summary>
    public string Id { get; set; } = string.Empty;

    /// <summary>
    /// The name of the connection
    /// </summary>
    public string Name { get; set; } = string.Empty;

    public bool IsCloudControlled { get; set; }

    public bool IsSystemConnection { get; set; }

    public bool IsDeactivated { get; set; }

    public bool ConnectOnStartup { get; set; }

    public bool AutoReconnect { get; set; }

    public bool PreLogon { get; set; }

    public bool IsFavorite { get; set; }

    /// <summary>
    /// Starts empty rather than null so callers can add to or iterate it without a null check.
    /// </summary>
    public List<string> ExcludedSSIDs { get; set; } = [];

    public List<string> ExcludedIPs { get; set; } = [];

    /// <summary>
    /// A new context is created per connection, so instances never share one.
    /// </summary>
    public ConnectionContext Context { get; set; } = new();

    public string Version { get; set; } = string.Empty;

    /// <summary>
    /// Boolean that tells should an username be included
    /// </summary>
    public bool HasUserName { get; set; }

    /// <summary>
    /// Boolean that tells should a password be included
    /// </summary>
    public bool HasUserPass { get; set; }

    /// <summary>
    /// The username for the connection
    /// </summary>
    public SecureString? UserName { get; set; }

    /// <summary>
    /// The password for the username
    /// </summary>
    public SecureString? UserPass { get; set; }

    /// <summary>
    /// The pin for the connection
    /// </summary>
    public SecureString? Pin { get; set; }

    /// <summary>
    /// If the pin is enforced
    /// </summary>
    public bool ForcePin { get; set; }

    /// <summary>
    /// Symmetric signing authority to protect the tc-configuration
    /// </summary>
    public SecureString? TlsCryptKey { get; set; }

    /// <summary>
    /// Symmetric signing authority to protect control channel
    /// </summary>
    public SecureString? TlsAuthKey { get; set; }
}
