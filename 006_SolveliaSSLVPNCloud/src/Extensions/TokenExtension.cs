using System.Net.Http;
using System.Text;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Solvelia.SSLVPN.Cloud.Enumerations;
using Solvelia.SSLVPN.Cloud.ValueObjects;

namespace Solvelia.SSLVPN.Cloud.Extensions;

public static class TokenExtension
{
    /// <summary>
    /// Decodes a base64url text (such as a JWT's header or payload) into UTF-8 text.
    /// </summary>
    public static string Base64UrlDecode(this string base64UrlString)
    {
        return Base64UrlEncoder.Decode(base64UrlString);
    }

    /// <summary>
    /// Reads a raw JWT without checking its signature; null when it is empty or cannot be read.
    /// </summary>
    public static JsonWebToken? ConvertToJwtObject(this string rawToken)
    {
        if (string.IsNullOrEmpty(rawToken))
        {
            return null;
        }

        try
        {
            return new JsonWebToken(rawToken);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Missing when there is no raw token, Invalid when it cannot be read as a JWT, Expired when
    /// its exp lies in the past, else Exists. A token without exp does not expire.
    /// </summary>
    public static Task<TokenStatus> CheckToken(this BaseToken? token)
    {
        if (string.IsNullOrEmpty(token?.RawToken))
        {
            return Task.FromResult(TokenStatus.Missing);
        }

        JsonWebToken? jsonWebToken = token.ConvertToJwtObject();
        if (jsonWebToken == null)
        {
            return Task.FromResult(TokenStatus.Invalid);
        }

        if (jsonWebToken.ValidTo != DateTime.MinValue && jsonWebToken.ValidTo <= DateTime.UtcNow)
        {
            return Task.FromResult(TokenStatus.Expired);
        }

        return Task.FromResult(TokenStatus.Exists);
    }

    /// <summary>
    /// The JSON body of a token request: the raw token under its PostContentType name; an
    /// enrollment token also sends the device's hostname and the user name.
    /// </summary>
    public static HttpContent GetRequiredPostContent(this BaseToken token)
    {
        var content = new Dictionary<string, string>();

        switch (token)
        {
            case EnrollmentToken enrollmentToken:
                content[nameof(PostContentType.enrollmentToken)] = enrollmentToken.RawToken;
                content["hostname"] = enrollmentToken.Hostname;
                content["userName"] = enrollmentToken.UserName;
                break;
            case RefreshToken refreshToken:
                content[nameof(PostContentType.refreshToken)] = refreshToken.RawToken;
                break;
            case AccessToken accessToken:
                content[nameof(PostContentType.accessToken)] = accessToken.RawToken;
                break;
            default:
                throw new NotSupportedException($"No post content for '{token?.GetType().Name}'");
        }

        return new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");
    }
}
