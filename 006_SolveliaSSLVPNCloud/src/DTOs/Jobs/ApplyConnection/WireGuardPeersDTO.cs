/*
 * One WireGuard peer: its name, public key, endpoint, allowed IP ranges and keepalive value, read
 * from and written to camelCase JSON keys. The string and list members start empty, so a peer
 * object that omits them deserializes without nulls.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.ApplyConnection;

public record WireGuardPeersDTO
{
    [ JsonProperty( "name" ) ]
    public string Name 
    { 
        get => _name; 
        set => _name = value; 
    }

    [ JsonProperty( "publicKey" ) ]
    public string PublicKey 
    {
        get => _publicKey; 
        set => _publicKey = value; 
    }

    [ JsonProperty( "endpoint" ) ]
    public string Endpoint 
    {
        get => _endpoint; 
        set => _endpoint = value; 
    }

    [ JsonProperty( "allowedIPs" ) ]
    public IEnumerable< string > AllowedIPs 
    {
        get => _allowedIPs; 
        set => _allowedIPs = value; 
    }

    /// <summary>
    /// A long with no constructor default, so a missing key leaves 0; no range check is made here.
    /// </summary>
    [ JsonProperty( "persistentKeepalive" ) ]
    public long PersistentKeepalive 
    {
        get => _persistentKeepalive; 
        set => _persistentKeepalive = value; 
    }

    string _name;
    string _publicKey;
    string _endpoint;
    IEnumerable< string > _allowedIPs;

    long _persistentKeepalive;

    public WireGuardPeersDTO()
    {
        _name = string.Empty;
        _publicKey = string.Empty;
        _endpoint = string.Empty;
        _allowedIPs = Enumerable.Empty< string >( );
    }
}
