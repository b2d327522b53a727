using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Models;

/// <summary>
/// The enrollment token's claims shown in the consent dialog, and whether its signature was
/// verified against the product's public key.
/// </summary>
[SupportedOSPlatform("windows")]
public class JwtInformation
{
    public bool IsValid { get; set; }
    /// <summary>
    /// The token's "sub" claim, the tenant id.
    /// </summary>
    public string Tenant { get; set; } = string.Empty;
    /// <summary>
    /// The token's "enrollmentUrl"; the dialog reads the company from its domain.
    /// </summary>
    public string Company { get; set; } = string.Empty;
    public string EnrollUrl { get; set; } = string.Empty;
}
