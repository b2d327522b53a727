/*
 * Carries the enrollment, refresh and WebSocket server URLs with the raw enrollment token, and
 * copies all four unchanged into an EnrollmentProfile value object.
 */
using Solvelia.SSLVPN.Cloud.ValueObjects;

namespace Solvelia.SSLVPN.Cloud.DTOs.Enrollment;

public class EnrollmentProfileDTO
{
    public string EnrollmentUrl { get; set; } = string.Empty;

    public string RefreshUrl { get; set; } = string.Empty;

    public string WebsocketServerUrl { get; set; } = string.Empty;

    public string EnrollmentToken { get; set; } = string.Empty;
    /// <summary>
    /// Copies field by field without validation, so empty strings carry over as they are.
    /// </summary>
    public EnrollmentProfile ConvertToEnrollmentProfile()
    {
        return new EnrollmentProfile()
        {
            EnrollmentUrl = EnrollmentUrl,
            RefreshUrl = RefreshUrl,
            WebsocketServerUrl = WebsocketServerUrl,
            EnrollmentToken = EnrollmentToken
        };
    }
}
