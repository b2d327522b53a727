using System.Runtime.Versioning;
using System.Security;
using Newtonsoft.Json;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Extensions;

namespace Solvelia.SSLVPN.Security;

/// <summary>
/// Protects a connection with DPAPI in the current user's context before it is stored.
/// </summary>
[SupportedOSPlatform("Windows")]
public static class DPAPIObjectEncrypter
{
    /// <summary>
    /// Writes every value of <paramref name="source"/> protected into the property of the same name
    /// of <paramref name="destination"/>; lists are protected as JSON. Id and Version are copied as
    /// they are, empty values are skipped.
    /// </summary>
    public static void ProtectSecureStringToObject(ConnectionSafeDTO source, ConnectionDTO destination)
    {
        ArgumentNullException.ThrowIfNull(source);
        ArgumentNullException.ThrowIfNull(destination);

        destination.Id = source.Id;
        destination.Version = source.Version;

        var dtoProperties = typeof(ConnectionDTO).GetProperties();

        foreach (var safeDtoProperty in typeof(ConnectionSafeDTO).GetProperties())
        {
            if (safeDtoProperty.Name is "Id" or "Version")
            {
                continue;
            }

            var dtoProperty = dtoProperties.FirstOrDefault(p => p.Name == safeDtoProperty.Name);

            var protectedValue = safeDtoProperty.GetValue(source) switch
            {
                SecureString secureString when secureString.Length > 0 => secureString.ProtectFromSecureString(),
                string text when text.Length > 0 => text.Protect(),
                List<string> list => JsonConvert.SerializeObject(list).Protect(),
                _ => null
            };

            if (dtoProperty != null && protectedValue != null)
            {
                dtoProperty.SetValue(destination, protectedValue);
            }
        }
    }
}
