/*
 * Deserializes the refreshToken and accessToken strings of a refresh response and wraps each one
 * in its value object marked Exists. Unlike EnrollmentDTO, neither conversion checks for empty
 * strings, so a missing field gives a token whose RawToken is empty.
 */
using Newtonsoft.Json;
using Solvelia.SSLVPN.Cloud.Enumerations;
using Solvelia.SSLVPN.Cloud.ValueObjects;

namespace Solvelia.SSLVPN.Cloud.DTOs.Enrollment;

public class RefreshDTO
{
    [JsonProperty("refreshToken")]
    public string RefreshToken { get; set; } = string.Empty;

    [JsonProperty("accessToken")]
    public string AccessToken { get; set; } = string.Empty;

    public RefreshToken ConvertToRefreshToken(string refreshUrl)
    {
        return new RefreshToken()
        {
            RawToken = this.RefreshToken,
            TokenStatus = TokenStatus.Exists,
            RefreshUrl = refreshUrl
        };
    }

    public AccessToken ConvertToAccessToken()
    {
        return new AccessToken()
        {
            RawToken = this.AccessToken,
            TokenStatus = TokenStatus.Exists,
        };
    }
}
