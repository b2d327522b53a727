using Solvelia.SSLVPN.Cloud.ValueObjects;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Models.Cloud;

namespace Solvelia.SSLVPN.Worker.Aggregates;

/// <summary>
/// The service's cloud state: the enrollment profile and its tokens, the websocket connection, the
/// last cloud command and the enrollment (USP) informations shown to the client.
/// </summary>
internal class CloudContext
{
    internal EnrollmentProfile? EnrollmentProfile { get; set; }
    internal EnrollmentToken? EnrollmentToken { get; set; }
    internal RefreshToken? RefreshToken { get; set; }
    internal AccessToken? AccessToken { get; set; }
    internal CloudConnectionInformations ConnectionInformations { get; set; } = new();
    internal LastCloudCommand LastCommand { get; set; } = new();
    internal USPInformations USPInformations { get; set; } = new();

    /// <summary>
    /// Marks the device as enrolled now: the tenant is the enrollment token's licence name, the
    /// domain the host it enrolled at, the device id the subject of the device's access token.
    /// </summary>
    internal void Initialize()
    {
        USPInformations.Active = true;
        USPInformations.EnrollmentDate = DateTime.Now;
        USPInformations.TenantName = ReadClaim(EnrollmentToken, "sp.license_name");
        USPInformations.TenantDomain = Uri.TryCreate(EnrollmentProfile?.EnrollmentUrl, UriKind.Absolute, out var enrollmentUri) ? enrollmentUri.Host : string.Empty;
        USPInformations.DeviceID = ReadClaim(AccessToken, "sub");
    }

    private static string ReadClaim(BaseToken? token, string claim)
    {
        var jwt = token?.ConvertToJwtObject();
        return jwt is not null && jwt.TryGetPayloadValue<string>(claim, out var value) ? value : string.Empty;
    }

    /// <summary>
    /// Restores the enrollment informations read from the registry.
    /// </summary>
    internal void Initialize(string ascPublicKey, USPInformationsDTO uspInformationsDTO)
    {
        USPInformations = uspInformationsDTO.ToUSPInformations();
        USPInformations.ASCPublicKey = ascPublicKey ?? string.Empty;
    }

    internal CloudConnectionArgs ToCloudArgs()
    {
        return new CloudConnectionArgs(USPInformations, ConnectionInformations, LastCommand);
    }
}
