/*
 * Turns a connection's config into text and back, and derives status values from a Connection.
 * ConnectionConfigAsString uses WireguardConfig for Wireguard and OVPNConfig for every other
 * import type. GetConnectionConfig reads only Ovpn as OpenVPN and treats every other type as
 * WireGuard.
 */
using Solvelia.SSLVPN.Common;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Enumerations.Connection;
using Solvelia.SSLVPN.Models;
using System;
using System.Linq;

namespace Solvelia.SSLVPN.Extensions
{
    public static class ConnectionConfigExtension
    {
        public static string ConnectionConfigAsString<TObject>(this TObject obj, bool ignoreUnsupportedOptions = false) where TObject : BaseConnection
        {
            if (obj.ImportType == ImportTypeEnum.Wireguard)
            {
                // A config that is null or of the other type is replaced by a default instance, so
                // the result is a default config's text rather than an error.
                return (obj.Config as WireguardConfig ?? new WireguardConfig()).AsString(ignoreUnsupportedOptions);
            }
            else
            {
                return (obj.Config as OVPNConfig ?? new OVPNConfig()).AsString(ignoreUnsupportedOptions);
            }
        }

        public static string ConnectionConfigWithoutKeysAsString<TObject>(this TObject obj) where TObject : BaseConnection
        {
            try
            {
                if (obj.ImportType == ImportTypeEnum.Wireguard)
                {
                    var currentConfiguration = obj.ConnectionConfigAsString();

                    var filteredConfiguration = currentConfiguration.Split('\n').Where(line => !line.Contains("Key")).ToArray();

                    return string.Join('\n', filteredConfiguration);
                }
                else
                {
                    // OpenVPN text is returned unfiltered. Any exception in either branch yields
                    // an empty string.
                    return obj.ConnectionConfigAsString();
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        public static ImportTypeEnum ParseType(this string type)
        {
            
            // Enum.TryParse is case-sensitive here, so "Wireguard" matches while "wireguard" or an
            // empty string falls through to Ovpn.
            if (Enum.TryParse(type, out ImportTypeEnum importType))
            {
                return importType;
            }

            return ImportTypeEnum.Ovpn;
        }

        public static BaseConfig? GetConnectionConfig(this string config, string importType)
        {
            try
            {
                // For non-OpenVPN types, text that begins with "{" is read as JSON and anything
                // else goes to the WireGuard text parser. Any exception returns null.
                return importType.ParseType() switch
                {
                    ImportTypeEnum.Ovpn => Newtonsoft.Json.JsonConvert.DeserializeObject<OVPNConfig>(config),
                    _ => config.StartsWith("{") ? Newtonsoft.Json.JsonConvert.DeserializeObject<WireguardConfig>(config) : WireguardConfigValidation.GetConfigurationByConfigString(config, false).Config
                };
            }
            catch (Exception)
            {
                return null;
            }
        }


        public static bool GetContextStatusChanged(this Connection connection)
        {
            // False only for a Failed connection with AutoReconnect on. Every other status gives
            // true.
            return connection.Status == ConnectionStatus.Failed ? !connection.AutoReconnect : true;
        }

        public static string GetLastErrorText(this Connection connection, string lastErrorMessage)
        {
            return connection.Status switch
            {
                ConnectionStatus.AuthFailed => "Authentication failure",
                ConnectionStatus.OptionsValidationFailed => "Invalid connection options",
                ConnectionStatus.RestartFailed => "Connection restart failed",
                _ => lastErrorMessage
            };
        }

        public static long GetLastConnectValue(this Connection connection)
        {
            // Connected yields the current Unix time in seconds. Any other status keeps
            // Context.LastConnect.
            return connection.Status == ConnectionStatus.Connected ? DateTimeOffset.Now.ToUnixTimeSeconds() : connection.Context.LastConnect;
        }
    }
}
