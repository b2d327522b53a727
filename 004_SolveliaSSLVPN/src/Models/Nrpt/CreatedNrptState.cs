namespace Solvelia.SSLVPN.Models.Nrpt;

/// <summary>
/// What the service itself added to the name resolution rules, saved before each registry write
/// so it can be undone after a crash.
/// </summary>
public class CreatedNrptState
{
    public int Version { get; set; } = 1;

    /// <summary>
    /// Keyed by connection id.
    /// </summary>
    public Dictionary<string, CreatedNrptConnectionInfo> Connections { get; set; } = [];

    /// <summary>
    /// Keyed by rule GUID.
    /// </summary>
    public Dictionary<string, CreatedNrptRule> Rules { get; set; } = [];
}

/// <summary>
/// One connection's share of a rule.
/// </summary>
public class CreatedNrptConnectionInfo
{
    public string ConnectionId { get; set; } = string.Empty;
    public string DnsSuffix { get; set; } = string.Empty;
    public string NrptGuid { get; set; } = string.Empty;

    /// <summary>
    /// All DNS servers the connection brought.
    /// </summary>
    public HashSet<string> AllIps { get; set; } = [];

    /// <summary>
    /// The servers this connection added to the rule, which it removes again.
    /// </summary>
    public HashSet<string> AddedIps { get; set; } = [];
}

/// <summary>
/// A rule the service created or changed, with the connections that use it.
/// </summary>
public class CreatedNrptRule
{
    public string Guid { get; set; } = string.Empty;
    public string DnsSuffix { get; set; } = string.Empty;
    public HashSet<string> UsedConnections { get; set; } = [];
}
