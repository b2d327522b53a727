using Solvelia.SSLVPN.DTOs;

namespace Solvelia.SSLVPN.Models.Cloud;

/// <summary>
/// The enrollment of this device with the Solvelia cloud, stored through <see cref="USPInformationsDTO"/>.
/// </summary>
public class USPInformations
{
    public bool Active { get; set; }
    public string TenantName { get; set; } = string.Empty;
    public string TenantDomain { get; set; } = string.Empty;
    public string DeviceID { get; set; } = string.Empty;

    /// <summary>
    /// DateTime.MinValue while not enrolled.
    /// </summary>
    public DateTime EnrollmentDate { get; set; } = DateTime.MinValue;

    /// <summary>
    /// The public key of the cloud's access server.
    /// </summary>
    public string ASCPublicKey { get; set; } = string.Empty;

    public USPInformationsDTO ToDTO()
    {
        return new USPInformationsDTO
        {
            Active = Active.ToString(),
            TenantName = TenantName,
            TenantDomain = TenantDomain,
            DeviceID = DeviceID,
            EnrollmentDate = EnrollmentDate.ToString("O"),
            ASCPublicKey = ASCPublicKey
        };
    }
}
