using System.Runtime.Versioning;
using System.Security;
using Newtonsoft.Json;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Extensions;

namespace Solvelia.SSLVPN.Security;

/// <summary>
/// Unprotects a stored connection with DPAPI in the current user's context.
/// </summary>
[SupportedOSPlatform("Windows")]
public static class DPAPIObjectDecrypter
{
    /// <summary>
    /// The inverse of <see cref="DPAPIObjectEncrypter.ProtectSecureStringToObject"/>: secrets come
    /// back as SecureStrings, lists from their JSON, everything else as text. Id and Version are
    /// copied as they are, empty values are skipped.
    /// </summary>
    public static void UnprotectToSecureStringObject(ConnectionDTO source, ConnectionSafeDTO destination)
    {
        ArgumentNullException.ThrowIfNull(source);
        ArgumentNullException.ThrowIfNull(destination);

        destination.Id = source.Id;
        destination.Version = source.Version;

        var safeDtoProperties = typeof(ConnectionSafeDTO).GetProperties();

        foreach (var dtoProperty in typeof(ConnectionDTO).GetProperties())
        {
            if (dtoProperty.Name is "Id" or "Version")
            {
                continue;
            }

            var safeDtoProperty = safeDtoProperties.FirstOrDefault(p => p.Name == dtoProperty.Name);

            if (safeDtoProperty == null || dtoProperty.GetValue(source) is not string protectedText || protectedText.Length == 0)
            {
                continue;
            }

            if (safeDtoProperty.PropertyType == typeof(SecureString))
            {
                safeDtoProperty.SetValue(destination, protectedText.UnprotectToSecureString());
            }
            else if (safeDtoProperty.PropertyType == typeof(List<string>))
            {
                safeDtoProperty.SetValue(destination, JsonConvert.DeserializeObject<List<string>>(protectedText.Unprotect()) ?? []);
            }
            else
            {
                safeDtoProperty.SetValue(destination, protectedText.Unprotect());
            }
        }
    }
}
