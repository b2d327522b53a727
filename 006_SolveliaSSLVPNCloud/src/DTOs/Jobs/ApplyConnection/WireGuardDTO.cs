/*
 * Describes one WireGuard tunnel as an id, a name, interface settings, options and a peer list,
 * each mapped to a camelCase JSON key. The constructor gives every member an empty value, so a
 * JSON object that omits a key still yields non-null nested objects and an empty peer sequence.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.ApplyConnection;

public record WireGuardDTO
{
    [ JsonProperty( "id" ) ]
    public string Id 
    { 
        get => _id; 
        set => _id = value; 
    }

    [ JsonProperty( "name" ) ]
    public string Name 
    {
        get => _name; 
        set => _name = value; 
    }

    [ JsonProperty( "interface" ) ]
    public WireGuardInterfaceDTO Interface 
    {
        get => _interface; 
        set => _interface = value; 
    }

    [ JsonProperty( "options" ) ]
    public WireGuardOptionsDTO Options 
    {
        get => _options; 
        set => _options = value; 
    }

    [ JsonProperty( "peers" ) ]
    public IEnumerable< WireGuardPeersDTO > Peers 
    {
        get => _peers; 
        set => _peers = value; 
    }

    string _id;
    string _name;

    WireGuardInterfaceDTO _interface;
    WireGuardOptionsDTO _options;
    IEnumerable< WireGuardPeersDTO > _peers;

    /// <summary>
    /// Being a record, equality compares Interface and Options member by member but compares Peers
    /// only by reference.
    /// </summary>
    public WireGuardDTO()
    {
        _id = string.Empty;
        _name = string.Empty;

        _interface = new( );
        _options = new( );
        _peers = Array.Empty< WireGuardPeersDTO >( );
    }
}
