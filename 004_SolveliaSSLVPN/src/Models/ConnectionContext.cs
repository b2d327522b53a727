namespace Solvelia.SSLVPN.Models;

/// <summary>
/// The state a connection carried at its last status change, stored with the connection as JSON.
/// </summary>
public class ConnectionContext
{
    /// <summary>
    /// True when the change is to be shown to the user.
    /// </summary>
    public bool StatusChanged { get; set; }

    /// <summary>
    /// Unix seconds of the last successful connect.
    /// </summary>
    public long LastConnect { get; set; }

    /// <summary>
    /// Unix seconds of the last status change.
    /// </summary>
    public long LastStatusChange { get; set; }

    public string LastErrorText { get; set; } = string.Empty;
}
