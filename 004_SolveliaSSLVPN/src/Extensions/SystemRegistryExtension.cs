/*
 * Saves an object's public properties to a registry key as DPAPI-encrypted strings and loads them
 * back, one value per property, named after the property. Encryption goes through the Protect and
 * Unprotect string extensions without entropy, so only the same Windows user can read the values
 * back.
 */
using Microsoft.Win32;
using System;
using System.Reflection;
using System.Linq;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Extensions
{
    [SupportedOSPlatform("Windows")]
    internal static class SystemRegistryExtension
    {
        public static void ProtectAndSetRegistryValues<TObject>(this TObject obj, RegistryKey key, params string[] ignoreProperties)
        {
            foreach (PropertyInfo property in typeof(TObject).GetProperties())
            {
                if (ignoreProperties == null || !ignoreProperties.Contains(property.Name))
                {
                    object? value = property.GetValue(obj);

                    if (value == null)
                    {
                        continue;
                    }

                    string? stringValue = Convert.ToString(value);

                    // Null and empty values are skipped, so an existing registry value of that
                    // name stays as it was.
                    if (!string.IsNullOrEmpty(stringValue))
                    {
                        string? protectedValue = stringValue.Protect();
                        if (protectedValue != null)
                        {
                            key.SetValue(property.Name, protectedValue, RegistryValueKind.String);
                        }
                    }
                }

            }
        }

        public static void UnprotectAndGetRegistryValues<TObject>(this TObject obj, RegistryKey key, params string[] ignoreProperties)
        {
            foreach (PropertyInfo property in typeof(TObject).GetProperties())
            {
                if (ignoreProperties == null || !ignoreProperties.Contains(property.Name))
                {
                    // Absent registry values leave the property unchanged. Names in
                    // ignoreProperties are neither read nor written.
                    object? value = key.GetValue(property.Name);

                    if (value == null)
                    {
                        continue;
                    }

                    string? stringValue = Convert.ToString(value);

                    if (!string.IsNullOrEmpty(stringValue))
                    {
                        // Non-Base64 text, or data protected by another user, throws here and ends
                        // the loop. The decrypted text is assigned as a string, so the property
                        // must be string-typed.
                        string? unprotectedValue = stringValue.Unprotect();

                        if (unprotectedValue != null)
                        {
                            property.SetValue(obj, unprotectedValue);
                        }
                    }
                }

            }
        }
    }
}
