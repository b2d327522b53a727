using System.Text;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Utilities;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Tests;

/// <summary>
/// The bridge decodes the token for the consent dialog; without the product's public key no token
/// is verified.
/// </summary>
public class TokenTests
{
    private static string Segment(string json) =>
        Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    private static readonly string Jwt = Segment("{\"alg\":\"RS256\",\"typ\":\"JWT\"}") + "." +
        Segment("{\"sub\":\"tenant-7\",\"enrollmentUrl\":\"https://vpn.acme.com/enroll\",\"exp\":4102444800}") + ".c2lnbmF0dXJl";

    [Fact]
    public async Task ABase64LinkTokenIsDecodedToItsClaimsButNotVerified()
    {
        var argument = Convert.ToBase64String(Encoding.UTF8.GetBytes(Jwt));

        var jwt = Base64JsonDecoder.GetJwt(argument);
        var information = await JwtDecoder.GetValidJwtInformation(jwt);

        Assert.Equal(Jwt, jwt);
        Assert.Equal("tenant-7", information.Tenant);
        Assert.Equal("https://vpn.acme.com/enroll", information.EnrollUrl);
        Assert.Equal("https://vpn.acme.com/enroll", information.Company);
        Assert.False(information.IsValid);
    }

    [Fact]
    public void ARawJwtArgumentIsNotDecodedAgain()
    {
        Assert.Null(Base64JsonDecoder.GetJwt(Jwt));
    }
}
