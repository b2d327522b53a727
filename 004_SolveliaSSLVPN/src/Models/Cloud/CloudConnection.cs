namespace Solvelia.SSLVPN.Models.Cloud;

/// <summary>
/// The cloud state the GUI shows: enrollment, connection and last command.
/// </summary>
public class CloudConnection(USPInformations informations, CloudConnectionInformations connectionInformations, LastCloudCommand lastCommand)
{
    public USPInformations Informations { get; set; } = informations;
    public CloudConnectionInformations ConnectionInformations { get; set; } = connectionInformations;
    public LastCloudCommand LastCommand { get; set; } = lastCommand;
}
