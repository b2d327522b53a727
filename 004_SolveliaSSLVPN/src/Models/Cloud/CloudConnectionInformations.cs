using Solvelia.SSLVPN.Enumerations.Cloud;

namespace Solvelia.SSLVPN.Models.Cloud;

/// <summary>
/// The state of the service's connection to the cloud.
/// </summary>
public class CloudConnectionInformations
{
    /// <summary>
    /// When the current connection started; DateTime.MinValue when none did.
    /// </summary>
    public DateTime Start { get; set; } = DateTime.MinValue;

    public CloudStatus Status { get; set; }

    /// <summary>
    /// The cloud endpoint connected to.
    /// </summary>
    public string Endpoint { get; set; } = string.Empty;
}
