/*
 * Parses WireGuard-style INI text, from a file or a string, through
 * Microsoft.Extensions.Configuration and validates it into a WireguardConfig. ValidateConfig walks
 * the sections in Constants.WG_SECTIONS and, for each one, the option definitions in
 * WG_SECTIONS_AND_OPTIONS. It passes each value found to ValidateOption, whose setters check it
 * and store it either in a list on the config or, by reflection, in a property. When the INI
 * parser rejects the input, the loaders regroup repeated options into single comma-separated lines
 * and parse again. The first failure returns a ValidatedConfig holding only the error; success
 * returns the filled config with Valid set.
 */
using Microsoft.Extensions.Configuration;
using Solvelia.SSLVPN.Common;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Solvelia.SSLVPN.Common
{
    public static class WireguardConfigValidation
    {
        /// <summary>
        /// File imports run with isImport true, so private and preshared keys are checked and
        /// stored.
        /// </summary>
        public static ValidatedConfig GetConfigurationByPath(string path)
        {
            return ValidateConfig(LoadConfigurationByPath(path), isImport: true);
        }

        public static ValidatedConfig GetConfigurationByConfigString(string configString, bool isImport)
        {

            try
            {
                return ValidateConfig(LoadConfigurationByConfigString(configString), isImport);
            }
            catch (FormatException e) when (e.Message.Contains("Unrecognized line format"))
            {

                // An unrecognized line cannot be repaired by regrouping, so it becomes an Other
                // error at once.
                return new ValidatedConfig
                {
                    Error = new()
                    {
                        Exception = e,
                        Message = ConfigErrorMessage.Other,
                    }
                };
            }
            catch (FormatException)
            {
                // Any other FormatException, such as one for a key that occurs twice, is retried
                // on regrouped text. Repeated Endpoint, AllowedIPs, Address and DNS lines become
                // one comma-separated line each, and the retry passes through this method again
                // with the same handlers.
                return GetConfigurationByConfigString(GroupOptionsByData(configString), isImport);
            }
            catch (Exception e)
            {
                return new ValidatedConfig
                {
                    Error = new()
                    {
                        Exception = e,
                        Message = ConfigErrorMessage.Other,
                    }
                };
            }
        }

        private static IConfiguration LoadConfigurationByPath(string path)
        {
            // Only the extension is checked (.ini, .cfg or .conf in any case); a null result makes
            // ValidateConfig return an error for option Config.
            if (!IsValidIniFile(path))
            {
                return null;
            }

            try
            {
                return new ConfigurationBuilder()
                    .AddIniFile(path)
                    .Build();
            }
            catch (InvalidDataException)
            {
                try
                {
                    // A file whose contents the INI provider rejects is reread line by line,
                    // regrouped and parsed as a string; an empty regroup result turns into null.
                    var iniData = GroupOptionsByPath(path);
                    return LoadConfigurationByConfigString(iniData);
                }
                catch
                {
                    return null;
                }
            }
            catch (Exception)
            {
                // Any other load failure, such as a missing file, is reported as null rather than
                // thrown.
                return null;
            }
        }

        private static IConfiguration LoadConfigurationByConfigString(string configString)
        {
            if (string.IsNullOrEmpty(configString))
            {
                return null;
            }

            // Build loads the data from the stream straight away, so the stream can be disposed
            // when the method returns.
            using var stream = new MemoryStream(Encoding.UTF8.GetBytes(configString));
            return new ConfigurationBuilder()
                .AddIniStream(stream) 
                .Build();
        }

        private static string GroupOptionsByPath(string path)
        {
            try
            {
                using var sr = new StreamReader(path);
                var result = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                string currentLine;
                while ((currentLine = sr.ReadLine()) != null)
                {
                    GroupOptions(currentLine, result);

                }

                var list = result.Select(kv => $"{kv.Key} {OptionToSeperator(kv.Key)} {string.Join(", ", kv.Value)}").ToList();
                var finalString = string.Join('\n', list);
                return finalString;

            }
            catch
            {
                // A read failure gives an empty string, which LoadConfigurationByConfigString
                // turns into null.
                return string.Empty;
            }
        }

        private static string GroupOptionsByData(string data)
        {
            try
            {
                var result = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                // The same grouping as GroupOptionsByPath, applied to text that is already in
                // memory.
                foreach (var line in data.Split('\n'))
                {
                    GroupOptions(line, result);
                }

                var list = result.Select(kv => $"{kv.Key} {OptionToSeperator(kv.Key)} {string.Join(", ", kv.Value)}").ToList();
                var finalString = string.Join('\n', list);
                return finalString;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The dictionary is flat across sections, and a line without '=', such as a section
        /// header, becomes a key with one empty value.
        /// </summary>
        private static void GroupOptions(string ln, Dictionary<string, List<string>> dict)
        {
            if (string.IsNullOrEmpty(ln)) return;
            // Splitting at the first '=' only keeps values that contain '=' whole, such as base64
            // keys ending in '='.
            var parts = ln.Split('=', 2);
            if (parts.Length >= 2)
            {
                var key = parts[0].Trim();
                var value = parts[1].Trim();

                // These four options collect every occurrence, while for any other key a later
                // line replaces the earlier value. This match is case-sensitive, although the
                // dictionary itself compares keys ignoring case.
                if (key.Equals("Endpoint") || key.Equals("AllowedIPs") || key.Equals("Address") || key.Equals("DNS"))
                {
                    if (!dict.ContainsKey(key)) dict[key] = new ();
                    dict[key].Add(value);
                }
                else
                {
                    dict[key] = new () { value };
                }
            }
            else
            {
                dict[ln] = new() { string.Empty };
            }
        }

        /// <summary>
        /// Section headers are written back without '=' so that the INI parser still reads them as
        /// sections.
        /// </summary>
        private static string OptionToSeperator(string s)
        {
            if (s.StartsWith('['))
            {
                return string.Empty;
            }
            return "=";
        }

        private static IConfigurationSection GetSection(IConfiguration configuration, string section, bool isRequired)
        {

            try
            {
                // GetRequiredSection throws when the section is absent and the catch turns that
                // into null; an optional section that does not exist also yields null through
                // Exists().
                var configSection = isRequired ? configuration.GetRequiredSection(section) : configuration.GetSection(section);
                return configSection.Exists() ? configSection : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static bool IsValidIniFile(string filePath)
        {
            var extension = Path.GetExtension(filePath)?.ToLower();
            return extension == ".ini" || extension == ".cfg" || extension == ".conf";
        }

        private static ValidatedConfig ValidateConfig(IConfiguration configuration, bool isImport)
        {
            if (configuration == null)
            {
                return OnError("Config", ConfigErrorMessage.Other, new Exception());
            }

            var config = new WireguardConfig();

            // Sections are processed in the order of Constants.WG_SECTIONS, and the first problem
            // stops validation. Options already written to config are lost with it, because
            // OnError builds a result without the config.
            foreach (var (section, required) in Constants.WG_SECTIONS)
            {
                var foundSection = GetSection(configuration, section, required);
                if (foundSection == null && required)
                {
                    return OnError(section, ConfigErrorMessage.MissingRequiredOption, new Exception());
                }

                if (foundSection != null)
                {
                    var callback = foundSection.GetChildren();
                    foreach (var wgOption in Constants.WG_SECTIONS_AND_OPTIONS[section])
                    {
                        string data = null;
                        // If a key appears more than once among the children, the last match wins;
                        // the key comparison is case-sensitive.
                        foreach (var cb in callback)
                        {
                            if (cb.Key.Equals(wgOption.Name))
                            {
                                data = cb.Value;
                            }
                        }
                        // An option marked Forbidden is rejected as soon as it has a value in this
                        // section.
                        if (data != null && wgOption.Forbidden)
                        {
                            return OnError(wgOption.Name, ConfigErrorMessage.Other, new Exception($"Option '{wgOption.Name}' not valid in section '{section}'"));
                        }

                        if (data == null)
                        {
                            if (wgOption.IsRequired)
                            {
                                // A missing required AllowedIPs is treated as an empty list:
                                // SetAllowedIP skips the single empty entry and succeeds without
                                // adding anything.
                                if (wgOption.Name.Equals("AllowedIPs"))
                                {
                                    data = string.Empty;
                                }
                                else
                                {
                                    return OnError(wgOption.Name, ConfigErrorMessage.MissingRequiredOption, new Exception());
                                }
                            }
                            else if (!wgOption.IsRequired)
                            {
                                // Optional options that are absent are skipped without validation.
                                continue;
                            }
                        }

                        // ValidateOption returns null for option names it has no case for, and
                        // GetValueOrDefault turns that into a failure whose error is None.
                        if (!ValidateOption(config, wgOption.Name, data, isImport, out var error).GetValueOrDefault())
                        {
                            return OnError(wgOption.Name, error, new Exception());
                        }
                    }
                    // This flag is set whenever the section exists, whether or not it holds any
                    // options.
                    if (section.Equals("Solvelia VPN Client"))
                    {
                        config.HasSolveliaSection = true;
                    }
                }
            }

            return new ValidatedConfig
            {
                Config = config,
                Valid = true
            };
        }

        private static bool? ValidateOption(WireguardConfig config, string name, string data, bool isImport, out ConfigErrorMessage errMsg)
        {
            errMsg = ConfigErrorMessage.None;
            switch (name)
            {
                case "Address":
                    return SetAddress(config, name, data, ConfigErrorMessage.InvalidIP, out errMsg);
                case "PublicKey":
                    return SetIfValid(IsValidCert(data), config, name, data, ConfigErrorMessage.InvalidCert, out errMsg);
                    case "PrivateKey":
                    case "PresharedKey":
                        // Private and preshared keys are only checked and stored during an import;
                        // otherwise they are accepted and not written to the config.
                        if (isImport)
                        {
                            return SetIfValid(IsValidCert(data), config, name, data, ConfigErrorMessage.InvalidCert, out errMsg);
                        }
                        return true;
                case "ListenPort":
                    return SetIfValid(ConfigValidation.IsValidPort(data), config, name, data, ConfigErrorMessage.InvalidPort, out errMsg);
                case "AllowedIPs":
                    return SetAllowedIP(config, name, data, out errMsg);
                case "DNS":
                    return SetDNS(config, name, data, out errMsg);
                case "MTU":
                case "PersistentKeepalive":
                    // MTU and PersistentKeepalive share one check for a whole number above 0, so
                    // '1420' passes while '0' or '25s' fail with NotAnInteger.
                    return SetIfValid(IsValidPKA(data), config, name, data, ConfigErrorMessage.NotAnInteger, out errMsg);
                case "Endpoint":
                    return SetEndpoint(config, name, data, out errMsg);
                default:
                    return default;
            }
        }

        private static bool SetAddress(WireguardConfig config, string name, string address, ConfigErrorMessage errToReturn, out ConfigErrorMessage errMsg)
        {
            // Every false return from this method reports InvalidIP.
            errMsg = ConfigErrorMessage.InvalidIP;
            if (string.IsNullOrEmpty(address))
                return false;

            var addresses = address.Split(",");
            foreach (var add in addresses)
            {
                if (!add.Contains('/'))
                {
                    if (!ConfigValidation.IsValidIp(add))
                    {
                        return false;
                    }
                    SetOption(config, name, address);
                    continue;
                }
                var split = add.Split("/", 2);
                var ip = split[0].Trim();
                var cidr = split[1].Trim();

                if (ConfigValidation.IsValidIp(ip) && ConfigValidation.IsValidCIDR(cidr))
                {
                    continue;
                }
                else
                {
                    return false;
                }
            }
            // The whole original string, not each single entry, is what gets stored.
            SetOption(config, name, address);
            return true;
        }
        private static bool IsValidPKA(string data)
        {
            if (!int.TryParse(data, out var pka))
                return false;

            return pka > 0;
        }

        private static bool IsValidCert(string data)
        {
            // WireGuard keys are 32 bytes in base64, which gives 44 characters ending in one '=';
            // only the length and the last character are examined.
            if (data.Length != 44 || !data.EndsWith('='))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// List options are appended. Every other name is mapped to a property through GetProperty
        /// and converted with Convert.ChangeType, so a string such as '1420' becomes an int when
        /// the property is an int. Names with no matching property are ignored.
        /// </summary>
        private static void SetOption(WireguardConfig config, string name, object val)
        {
            switch (name)
            {
                case "Endpoint":
                    config.RemoteServers.Add((RemoteServer)val);
                    return;
                case "DNS":
                    config.DNS.Add((string)val);
                    return;
                case "AllowedIPs":
                    config.AllowedIPs.Add((string)val);
                    return;
                default:
                    break;
            }
            var prop = GetProperty(name);
            if (prop is not null)
            {
                prop.SetValue(config, Convert.ChangeType(val, prop.PropertyType), null);
            }
        }

        private static bool SetEndpoint(WireguardConfig config, string name, string data, out ConfigErrorMessage errMsg)
        {
            // Each endpoint is host:port or [IPv6]:port; empty entries, such as one left by a
            // trailing comma, are skipped.
            var endpoints = data.Split(",");
            foreach (var ep in endpoints)
            {
                if (!string.IsNullOrEmpty(ep))
                {
                    string ip = null;
                    string port = null;
                    string[] ipAddr;
                    if (ep.Contains("[") && ep.Contains("]:"))
                    {
                        // Example: '[fd00::1]:51820' loses its '[', and its ']:' becomes '$',
                        // giving 'fd00::1$51820', which splits into host and port.
                        ipAddr = ep.Replace("[", "").Replace("]:", "$").Trim().Split("$");
                    }
                    else
                    {
                        ipAddr = ep.Trim().Split(":");
                    }
                    // Anything other than exactly two parts, such as an unbracketed IPv6 address
                    // with several colons, leaves ip and port null and fails with WrongFormat.
                    if (ipAddr.Length == 2)
                    {
                        ip = ipAddr[0];
                        port = ipAddr[1];
                    }
                    if (string.IsNullOrEmpty(ip) || string.IsNullOrEmpty(port))
                    {
                        errMsg = ConfigErrorMessage.WrongFormat;
                        return false;
                    }
                    if (!ConfigValidation.IsValidPort(port))
                    {
                        errMsg = ConfigErrorMessage.InvalidPort;
                        return false;
                    }
                    // The host serves as both IP and Name and the protocol is fixed to udp; only
                    // the port goes through a validity check.
                    SetOption(config, name, new RemoteServer() { IP = ip, Name = ip, Port = port, Protocol = "udp" });
                }
            }
            errMsg = ConfigErrorMessage.None;
            return true;
        }

        private static bool SetDNS(WireguardConfig config, string name, string data, out ConfigErrorMessage errMsg)
        {
            var dnsEntries = data.Split(",");
            foreach (var dns in dnsEntries)
            {
                var trimmedDns = dns.Trim();
                // An entry passes when Uri.CheckHostName classifies it as anything but Unknown,
                // e.g. an IPv4 address, an IPv6 address or a DNS name. Each entry is stored as
                // soon as it passes.
                if (!SetIfValid(Uri.CheckHostName(trimmedDns) != UriHostNameType.Unknown, config, name, trimmedDns, ConfigErrorMessage.InvalidIP, out errMsg))
                {
                    return false;
                }
            }
            errMsg = ConfigErrorMessage.None;
            return true;
        }

        private static bool SetAllowedIP(WireguardConfig config, string name, string data, out ConfigErrorMessage errMsg)
        {
            errMsg = ConfigErrorMessage.InvalidIP;
            var allowedIps = data.Split(",");
            foreach (var ip in allowedIps)
            {
                if (!string.IsNullOrEmpty(ip))
                {
                    string ipAddr = null;
                    string cidr = null;
                    var splittedIpAndCidr = ip.Trim().Split("/");

                    if (splittedIpAndCidr.Length == 2)
                    {
                        ipAddr = splittedIpAndCidr[0];
                        cidr = splittedIpAndCidr[1];
                    }
                    if (string.IsNullOrEmpty(ipAddr) || string.IsNullOrEmpty(cidr))
                    {
                        return false;
                    }
                    if (!ConfigValidation.IsValidIp(ipAddr) || !ConfigValidation.IsValidCIDR(cidr))
                    {
                        return false;
                    }
                    SetOption(config, name, ip.Trim());
                }
            }
            errMsg = ConfigErrorMessage.None;
            return true;
        }

        private static PropertyInfo GetProperty(string wgName)
        {
            // PrivateKey and PublicKey are stored in the config's Key and Cert properties; every
            // other name must match a public instance property exactly.
            var propName = wgName switch
            {
                "PrivateKey" => "Key",
                "PublicKey" => "Cert",
                _ => wgName,
            };
            return typeof(WireguardConfig).GetProperty(propName, BindingFlags.Instance | BindingFlags.Public);
        }

        /// <summary>
        /// The value is stored only when it is valid, and the error becomes None or the given code.
        /// </summary>
        private static bool SetIfValid(bool valid, WireguardConfig config, string name, object val, ConfigErrorMessage errToReturn, out ConfigErrorMessage errMsg)
        {
            if (valid)
            {
                SetOption(config, name, val);
            }
            errMsg = valid ? ConfigErrorMessage.None : errToReturn;
            return valid;
        }

        /// <summary>
        /// The exception's message becomes LogMessage; most callers pass a bare Exception, so that
        /// text is the framework's default message.
        /// </summary>
        private static ValidatedConfig OnError(string option, ConfigErrorMessage errorMessage, Exception e)
        {
            return new ValidatedConfig()
            {
                Valid = false,
                Error = new ConfigError
                {
                    Message = errorMessage,
                    Option = option,
                    Exception = e,
                    LogMessage = e.Message
                }
            };
        }
    }
}
