/*
 * Reply to a client action that adds a "state" string to the BaseDTO members; it starts empty
 * until set.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.Client;

public record ClientActionResponseDTO : BaseDTO
{
    [ JsonProperty( "state" ) ]
    public string State 
    { 
        get => _state;
        set => _state = value;
    }

    string _state;

    public ClientActionResponseDTO() : base()
    {
        _state = string.Empty;
    }
}
