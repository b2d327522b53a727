/*
 * Copies an object's public properties to registry string values and back as plain text, naming
 * each value after its property. It is the unencrypted counterpart of the system registry
 * extension.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using Microsoft.Win32;

namespace Solvelia.SSLVPN.Extensions
{
    [SupportedOSPlatform("Windows")]
    internal static class UserRegistryExtension
    {
        public static void SetObjectRegistryValues<TObject>(this TObject obj, RegistryKey key, params string[] ignoreProperties)
        {
            // Properties come from the compile-time type TObject. Values are written through
            // Convert.ToString, so a bool is stored as "True" or "False".
            foreach (PropertyInfo property in typeof(TObject).GetProperties())
            {
                if (ignoreProperties == null || !ignoreProperties.Contains(property.Name))
                {
                    object? value = property.GetValue(obj);

                    if (value == null)
                    {
                        continue;
                    }

                    string? data = Convert.ToString(value);

                    // Empty values are not written, leaving any earlier registry value of that
                    // name in place.
                    if (!string.IsNullOrEmpty(data))
                    {
                        key.SetValue(property.Name, data, RegistryValueKind.String);
                    }
                }

            }
        }

        public static void GetObjectRegistryValues<TObject>(this TObject obj, RegistryKey key, params string[] ignoreProperties)
        {
            foreach (PropertyInfo property in typeof(TObject).GetProperties())
            {
                if (ignoreProperties == null || !ignoreProperties.Contains(property.Name))
                {
                    object? value = key.GetValue(property.Name);

                    if (value == null)
                    {
                        continue;
                    }

                    string? data = Convert.ToString(value);

                    if (!string.IsNullOrEmpty(data))
                    {
                        // Every value is assigned as a string, so only string-typed properties can
                        // receive it. Absent registry values leave the property unchanged.
                        property.SetValue(obj, data);
                    }
                }
            }
        }
    }
}
