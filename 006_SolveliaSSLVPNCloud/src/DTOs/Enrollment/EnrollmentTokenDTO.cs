/*
 * Maps the JSON claims of an enrollment token onto properties through Newtonsoft.Json: the
 * enrollment, refresh and WebSocket URLs, an "sp.license_name" claim, and the iat, nbf, exp, sub
 * and jti claims. Validate checks the fields in a fixed order and throws InvalidOperationException
 * on the first one that fails. ToEnrollmentProfileDTO pairs the three URLs with a raw token string
 * that the caller passes in, because this object does not keep that string.
 */
using System;
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Enrollment;

public class EnrollmentTokenDTO
{
    [JsonProperty("enrollmentUrl")]
    public string EnrollmentUrl { get; set; } = string.Empty;

    [JsonProperty("refreshUrl")]
    public string RefreshUrl { get; set; } = string.Empty;

    [JsonProperty("websocketServerUrl")]
    public string WebSocketServerUrl { get; set; } = string.Empty;

    [JsonProperty("sp.license_name")]
    public string LicenseName { get; set; } = string.Empty;

    /// <summary>
    /// With Ignore, a JSON null leaves Iat at 0 instead of assigning it, and Validate then rejects
    /// the 0. Nbf behaves the same way, but exp has no such setting.
    /// </summary>
    [JsonProperty("iat", NullValueHandling = NullValueHandling.Ignore)]
    public long Iat { get; set; }

    [JsonProperty("nbf", NullValueHandling = NullValueHandling.Ignore)]
    public long Nbf { get; set; }

    [JsonProperty("exp")]
    public long Exp { get; set; }

    [JsonProperty("sub")]
    public string TennantId { get; set; } = string.Empty;

    /// <summary>
    /// A null jti leaves the empty default in place, which fails Validate.
    /// </summary>
    [JsonProperty("jti", NullValueHandling = NullValueHandling.Ignore)]
    public string Jti { get; set; } = string.Empty;

    /// <summary>
    /// Does not call Validate, so an unchecked token can still produce a profile.
    /// </summary>
    public EnrollmentProfileDTO ToEnrollmentProfileDTO(string rawToken)
    {
        return new EnrollmentProfileDTO()
        {
            EnrollmentUrl = EnrollmentUrl,
            RefreshUrl = RefreshUrl,
            WebsocketServerUrl = WebSocketServerUrl,
            EnrollmentToken = rawToken
        };
    }

    /// <summary>
    /// Validates the enrollment token.
    /// </summary>
    /// <remarks>This method checks that all string properties are not null or empty, and that all JWT token
    /// timestamps are positive.</remarks>
    /// <exception cref="InvalidOperationException">Thrown when a property is null or empty, or when JWT token timestamps are negative or zero.</exception>
    public void Validate()
    {
        // IsNullOrWhiteSpace also rejects strings made only of spaces. Checks stop at the first
        // failure, so only one problem is reported per call.
        if (string.IsNullOrWhiteSpace(EnrollmentUrl))
        {
            throw new InvalidOperationException("EnrollmentUrl cannot be null or empty.");
        }

        if (string.IsNullOrWhiteSpace(RefreshUrl))
        {
            throw new InvalidOperationException("RefreshUrl cannot be null or empty.");
        }

        if (string.IsNullOrWhiteSpace(WebSocketServerUrl))
        {
            throw new InvalidOperationException("WebSocketServerUrl cannot be null or empty.");
        }
        if (string.IsNullOrWhiteSpace(LicenseName))
        {
            throw new InvalidOperationException("LicenseName cannot be null or empty.");
        }
        // Only the sign is checked. The timestamps are not compared with the clock or with each
        // other, so exp=5 and nbf=10 pass.
        if (Iat <= 0)
        {
            throw new InvalidOperationException("Iat must be a positive timestamp.");
        }
        if (Nbf <= 0)
        {
            throw new InvalidOperationException("Nbf must be a positive timestamp.");
        }
        if (Exp <= 0)
        {
            throw new InvalidOperationException("Exp must be a positive timestamp.");
        }
        if (string.IsNullOrWhiteSpace(TennantId))
        {
            throw new InvalidOperationException("TennantId cannot be null or empty.");
        }
        if (string.IsNullOrWhiteSpace(Jti))
        {
            throw new InvalidOperationException("Jti cannot be null or empty.");
        }
    }
}
