/*
 * Reads and writes OVPNConfig properties by OpenVPN option name through reflection, mapping
 * dash-separated option names to PascalCase property names.
 */
using System;
using System.Reflection;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Extensions
{
    public static class OVPNConfigExtension
    {
        public static bool SetProperty<TObject>(this TObject config, string optionName, object data) where TObject : OVPNConfig
        {
            try
            {
                var propertyInfo = GetPropertyInfo(config, optionName);

                var currentValue = propertyInfo?.GetValue(config);

                // If no property matches, the config is left untouched and true is still returned.
                // False comes only from a thrown conversion or set, e.g. converting "abc" for an
                // int property.
                propertyInfo?.SetValue(config, Convert.ChangeType(data, propertyInfo.PropertyType));

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static object? GetPropertyValue<TObject>(this TObject config, string propertyName) where TObject : OVPNConfig
        {
            try
            {
                // The "remote" option reads RemoteServers directly instead of a name-derived
                // property.
                if (propertyName.Equals("remote"))
                {
                    return config.RemoteServers;
                }

                var propertyInfo = GetPropertyInfo(config, propertyName);

                var value = propertyInfo?.GetValue(config);

                return value;

            }
            catch (Exception)
            {
                return null;
            }
        }

        private static PropertyInfo? GetPropertyInfo(OVPNConfig config, string name)
        {
            return config.GetType().GetProperty(OptionToProperty(name));
        }

        private static string OptionToProperty(string option)
        {
            if (option.Equals("peerinfo-IV_VER"))
            {
                return "PeerInfoIVVer";
            }

            if (option.Equals("peerinfo-IV_PROD"))
            {
                return "PeerInfoIVProd";
            }

            // Example: "tls-crypt" becomes "TlsCrypt" and "auth-user-pass" becomes "AuthUserPass".
            // The two peerinfo options are special-cased because this rule would yield
            // "PeerinfoIV_VER". An empty segment, as in "a--b", throws at parts[i][0], which the
            // callers catch.
            string[] parts = option.Split('-');

            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = char.ToUpper(parts[i][0]) + parts[i][1..];
            }

            var methodName = string.Concat(parts);

            return methodName;
        }
    }
}
