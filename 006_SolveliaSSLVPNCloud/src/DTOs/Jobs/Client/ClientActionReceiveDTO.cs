/*
 * Incoming job payload that adds a single "action" string to the BaseDTO members; it defaults to
 * empty when the JSON omits the key.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.Client;

public record ClientActionReceiveDTO : BaseDTO
{
    [ JsonProperty( "action" ) ]
    public string Action 
    { 
        get => _action; 
        set => _action = value; 
    }

    string _action;

    public ClientActionReceiveDTO() : base()
    {
        _action = string.Empty;
    }
}
