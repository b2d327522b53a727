using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.Profiles;

/// <summary>
/// What the profile allows the user to do with connections; an absent flag reads as false.
/// </summary>
public record RestrictionsDTO
{
    [JsonProperty("connectionDeactivateAllowed")]
    public bool ConnectionDeactivateAllowed { get; set; }

    [JsonProperty("connectionDeleteAllowed")]
    public bool ConnectionDeleteAllowed { get; set; }

    [JsonProperty("connectionExportAllowed")]
    public bool ConnectionExportAllowed { get; set; }

    [JsonProperty("connectionEditAllowed")]
    public bool ConnectionEditAllowed { get; set; }

    [JsonProperty("connectionAddNewCertificatesAllowed")]
    public bool ConnectionAddNewCertificatesAllowed { get; set; }

    [JsonProperty("connectionCredentialsDeleteAllowed")]
    public bool ConnectionCredentialsDeleteAllowed { get; set; }

    [JsonProperty("connectionCredentialsModifyAllowed")]
    public bool ConnectionCredentialsModifyAllowed { get; set; }

    [JsonProperty("connectionsCreateSSLVPNAllowed")]
    public bool ConnectionsCreateSSLVPNAllowed { get; set; }

    [JsonProperty("connectionsCreateWireGuardAllowed")]
    public bool ConnectionsCreateWireGuardAllowed { get; set; }

    [JsonProperty("connectionsImportSSLVPNAllowed")]
    public bool ConnectionsImportSSLVPNAllowed { get; set; }

    [JsonProperty("connectionsImportWireGuardAllowed")]
    public bool ConnectionsImportWireGuardAllowed { get; set; }
}
