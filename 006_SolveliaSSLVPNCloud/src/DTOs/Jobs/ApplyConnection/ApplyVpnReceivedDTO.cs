/*
 * Deserialization target that adds a "wireGuard" JSON array of WireGuardDTO entries to the BaseDTO
 * members, starting as an empty list.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.ApplyConnection;

public record ApplyVpnReceivedDTO : BaseDTO
{
    [ JsonProperty( "wireGuard" ) ]
    public List< WireGuardDTO > WireGuard 
    { 
        get => _wireGuard; 
        set => _wireGuard = value; 
    }

    List< WireGuardDTO > _wireGuard;

    public ApplyVpnReceivedDTO() : base()
    {
        _wireGuard = new( );
    }
}
