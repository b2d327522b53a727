using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Generators;

public static class HashGenerator
{
    /// <summary>
    /// The SHA-256 of the object's JSON form as lower-case hex, so equal values give equal sums.
    /// </summary>
    public static string GenerateObjectSHA256Sum(object obj)
    {
        var json = JsonConvert.SerializeObject(obj);
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(json))).ToLowerInvariant();
    }
}
