/*
 * Reply payload that adds one "key" string, exposed as PublicKey, to the BaseDTO members; the
 * string starts empty rather than null.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.ApplyConnection;

public record ApplyVpnResponseDTO : BaseDTO
{
    [ JsonProperty( "key" ) ]
    public string PublicKey 
    {
        get => _publicKey; 
        set => _publicKey = value; 
    }

    string _publicKey;

    public ApplyVpnResponseDTO() : base()
    {
        _publicKey = string.Empty;
    }
}
