/*
 * Three on/off flags for a WireGuard tunnel, mapped to JSON booleans; with no constructor, each
 * flag is false unless the JSON sets it.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.ApplyConnection;

public record WireGuardOptionsDTO
{
    [ JsonProperty( "isMonitoring" ) ] 
    public bool IsMonitoring 
    {
        get => _isMonitoring; 
        set => _isMonitoring = value; 
    }

    [ JsonProperty( "connectOnClientStartup" ) ] 
    public bool ConnectOnClientStartup
    {
        get => _connectOnClientStartup; 
        set => _connectOnClientStartup = value; 
    }

    [ JsonProperty( "forcePinOnFirstStart", NullValueHandling = NullValueHandling.Ignore ) ] 
    public bool ForcePinOnFirstStart 
    {
        get => _forcePinOnFirstStart; 
        set => _forcePinOnFirstStart = value; 
    }

    /// <summary>
    /// Plain bool fields back the properties, so after deserialization a missing key cannot be told
    /// apart from an explicit false.
    /// </summary>
    bool _isMonitoring;
    bool _connectOnClientStartup;
    bool _forcePinOnFirstStart;
}
