/*
 * Interface section of a WireGuard tunnel: address and DNS lists plus the MTU, which is kept as a
 * string, so no numeric parsing happens here.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.ApplyConnection;

public record WireGuardInterfaceDTO
{
    [ JsonProperty( "addresses" ) ] 
    public IEnumerable< string > Addresses 
    {
        get => _addresses; 
        set => _addresses = value; 
    }

    [ JsonProperty( "dnsServer" ) ] 
    public IEnumerable< string > DnsServer 
    {
        get => _dnsServer; 
        set => _dnsServer = value; 
    }

    [ JsonProperty( "mtu" ) ] 
    public string Mtu 
    {
        get => _mtu; 
        set => _mtu = value; 
    }

    IEnumerable< string > _addresses;
    IEnumerable< string > _dnsServer;
    string _mtu;

    /// <summary>
    /// Empty sequences stay in place when a key is missing, but an explicit JSON null still
    /// overwrites them with null.
    /// </summary>
    public WireGuardInterfaceDTO()
    {
        _addresses = Enumerable.Empty< string >( );
        _dnsServer = Enumerable.Empty< string >( );
        _mtu = string.Empty;
    }
}
