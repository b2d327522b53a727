namespace Solvelia.SSLVPN.Profiles;

/// <summary>
/// What a profile allows the user to do with connections. Everything is allowed until a profile
/// says otherwise.
/// </summary>
public record Restrictions
{
    public bool ConnectionDeactivateAllowed { get; set; } = true;
    public bool ConnectionDeleteAllowed { get; set; } = true;
    public bool ConnectionExportAllowed { get; set; } = true;
    public bool ConnectionEditAllowed { get; set; } = true;
    public bool ConnectionAddNewCertificatesAllowed { get; set; } = true;
    public bool ConnectionCredentialsDeleteAllowed { get; set; } = true;
    public bool ConnectionCredentialsModifyAllowed { get; set; } = true;
    public bool ConnectionsCreateSSLVPNAllowed { get; set; } = true;
    public bool ConnectionsCreateWireGuardAllowed { get; set; } = true;
    public bool ConnectionsImportSSLVPNAllowed { get; set; } = true;
    public bool ConnectionsImportWireGuardAllowed { get; set; } = true;
}
