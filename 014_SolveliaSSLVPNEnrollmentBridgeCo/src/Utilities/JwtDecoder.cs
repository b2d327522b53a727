using System.Runtime.Versioning;
using System.Security.Cryptography;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Models;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Utilities;

/// <summary>
/// Reads the enrollment token's claims and checks its signature against the product's public key.
/// </summary>
[SupportedOSPlatform("windows")]
public static class JwtDecoder
{
    /// <summary>
    /// The product's public keys (PEM) for enrollment tokens. They are not part of this repository,
    /// so with none set every token counts as not verified.
    /// </summary>
    private const string PublicKey = "";
    private const string DevelopmentPublicKey = "";

    /// <summary>
    /// Set by the "/dev" argument: tokens are then checked against the development key.
    /// </summary>
    public static bool IsDevelopment { get; set; }

    /// <summary>
    /// An empty or unreadable token gives empty claims; IsValid is true only for a verified
    /// signature.
    /// </summary>
    public static async Task<JwtInformation> GetValidJwtInformation(string? jwt)
    {
        var information = new JwtInformation();
        if (string.IsNullOrEmpty(jwt))
        {
            ConsoleLogger.LogWarning("No enrollment token to verify");
            return information;
        }

        try
        {
            var token = new JsonWebToken(jwt);
            information.Tenant = ReadClaim(token, "sub");
            information.EnrollUrl = ReadClaim(token, "enrollmentUrl");
            information.Company = information.EnrollUrl;
            information.IsValid = await IsSignatureValid(jwt);
        }
        catch (Exception)
        {
            ConsoleLogger.LogWarning("Enrollment token could not be read");
        }

        return information;
    }

    private static string ReadClaim(JsonWebToken token, string claim)
    {
        return token.TryGetPayloadValue<string>(claim, out var value) ? value : string.Empty;
    }

    private static async Task<bool> IsSignatureValid(string jwt)
    {
        var publicKey = IsDevelopment ? DevelopmentPublicKey : PublicKey;
        if (string.IsNullOrEmpty(publicKey))
        {
            ConsoleLogger.LogWarning("No public key to verify the enrollment token");
            return false;
        }

        using var rsa = RSA.Create();
        rsa.ImportFromPem(publicKey);
        var result = await new JsonWebTokenHandler().ValidateTokenAsync(jwt, new TokenValidationParameters
        {
            IssuerSigningKey = new RsaSecurityKey(rsa),
            ValidateIssuer = false,
            ValidateAudience = false
        });
        return result.IsValid;
    }
}
