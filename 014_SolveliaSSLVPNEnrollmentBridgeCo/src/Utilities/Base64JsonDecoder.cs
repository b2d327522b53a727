using System.Runtime.Versioning;
using System.Text;
using Microsoft.IdentityModel.JsonWebTokens;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Utilities;

[SupportedOSPlatform("windows")]
public static class Base64JsonDecoder
{
    /// <summary>
    /// Decodes a Base64 (standard or URL-safe) argument and returns the JWT it holds; null when it
    /// does not decode to a JWT, e.g. when the argument already is the JWT.
    /// </summary>
    public static string? GetJwt(string encoded)
    {
        try
        {
            var base64 = encoded.Replace('-', '+').Replace('_', '/');
            base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
            var decoded = Encoding.UTF8.GetString(Convert.FromBase64String(base64)).Trim();
            // Reading it as a JsonWebToken checks its JSON header and payload.
            _ = new JsonWebToken(decoded);
            return decoded;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
