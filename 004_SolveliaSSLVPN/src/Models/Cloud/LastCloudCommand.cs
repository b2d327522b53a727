namespace Solvelia.SSLVPN.Models.Cloud;

/// <summary>
/// The last command the cloud sent and how it ended.
/// </summary>
public class LastCloudCommand
{
    public string Name { get; set; } = string.Empty;
    public bool IsError { get; set; }

    /// <summary>
    /// The execution time as text, empty when no command ran.
    /// </summary>
    public string ExecutionTime { get; set; } = string.Empty;
}
