/*
 * Checks OpenVPN-style client configuration text line by line and builds an OVPNConfig together
 * with a ValidatedConfig result. IsValidOVPNConfig splits the text on newlines and walks it with
 * the static _iterator. For each line, ParseLine takes the first token, looks it up in _options
 * and calls the matching validator, which reads arguments with GetArgs and stores them through
 * SetProperty. Validators for inline blocks advance _iterator themselves to consume the whole
 * block. Validators mostly report problems by throwing specific exception types, which
 * IsValidOVPNConfig maps to ConfigErrorMessage values before checking MTU conflicts and required
 * options.
 */
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Extensions;
using Solvelia.SSLVPN.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Solvelia.SSLVPN.Common
{
    public static class ConfigValidation
    {
        /// <summary>
        /// Index into the split lines of the config being parsed. ValidateCerts and
        /// ExtractUsernameAndPassword move it forward to consume multi-line blocks, and OnError
        /// reads it to report the line. It is reset to 0 at the start of every IsValidOVPNConfig
        /// call.
        /// </summary>
        private static int _iterator = 0;
        /// <summary>
        /// Collects results that validators produce outside OVPNConfig, currently the inline
        /// auth-user-pass credentials. It is replaced at the start of every IsValidOVPNConfig call
        /// and returned on success.
        /// </summary>
        private static ValidatedConfig _validatedConfig = new ValidatedConfig();

        /// <summary>
        /// Bundle passed to each validator. Name is the option with any angle brackets removed,
        /// Line is the raw line (it may still carry "&lt;" or a trailing '\r'), and ConfigSplit is
        /// the full line array, so block validators can look ahead.
        /// </summary>
        private class ValidationInfo
        {
            public string Name { get; set; } = string.Empty;
            public string[] ConfigSplit { get; set; } = Array.Empty<string>();
            public OVPNConfig Config { get; set; } = new OVPNConfig();
            public string Line { get; set; } = string.Empty;
        }

        /// <summary>
        /// Maps the first token of a line, or a tag name stripped of its brackets, to its
        /// validator. Keys use the default case-sensitive comparer, so "Remote" is not found and
        /// ParseLine records the line as unsupported.
        /// </summary>
        private static readonly Dictionary<string, Func<ValidationInfo, bool>> _options = new()
        {
            {"ca", (info) => ValidateCerts(info) },
            {"cert", (info) => ValidateCerts(info) },
            {"key", (info) => ValidateCerts(info) },
            {"remote", (info) => ValidateRemote(info) },
            {"tun-mtu", (info) => ValidateInt(info) },
            {"link-mtu", (info) => ValidateInt(info) },
            {"verb", (info) => ValidateInt(info) },
            {"key-method", (info) => ValidateInt(info) },
            {"connect-retry", (info) => ValidateInt(info) },
            {"connect-retry-max", (info) => ValidateInt(info) },
            {"ping", (info) => ValidateInt(info) },
            {"ping-restart", (info) => ValidateInt(info) },
            {"max-rekeying-time", (info) => ValidateInt(info) },
            {"wakeup-time", (info) => ValidateInt(info) },
            {"push-continuation", (info) => ValidateInt(info) },
            {"resolve-retry", (info) => ValidateInt(info) },
            {"hibernate-time", (info) => ValidateInt(info) },
            {"dev", (info) => ValidateDev(info) },
            {"dev-type", (info) => ValidateString(info) },
            {"proto", (info) => ValidateProto(info) },
            {"cipher", (info) => ValidateCipher(info) },
            {"data-ciphers", (info) => ValidateString(info) },
            {"auth", (info) => ValidateAuth(info) },
            {"auth-user-pass", (info) => ValidateAuthUserPass(info) },
            {"route-gateway", (info) => ValidateString(info) },
            {"tls-crypt", (info) => ValidateCerts(info) },
            {"tls-auth", (info) => ValidateCerts(info) },
            {"dhcp-option", (info) => ValidateString(info, 2) },
            {"ifconfig", (info) => ValidateString(info, 2) },
            {"ifconfig-ipv6", (info) => ValidateString(info, 2) },
            {"route", (info) => ValidateString(info, 3) },
            {"route-ipv6", (info) => ValidateString(info, 3) },
            {"redirect-gateway", (info) => ValidateRedirectGateway(info) },
            {"remote-cert-tls", (info) => ValidateRemoteCert(info) },
            {"remote-cert-ku", (info) => ValidateRemoteCert(info) },
            {"remote-cert-eku", (info) => ValidateRemoteCert(info) },
            {"peerinfo-IV_PROD", (info) => ValidateString(info) },
            {"peerinfo-IV_VER", (info) => ValidateVersion(info) },
        };

        /// <summary>
        /// Requires exactly nArgs arguments. For example, dhcp-option passes 2 and route passes 3,
        /// so "route a b" fails with ArgumentOutOfRangeException.
        /// </summary>
        private static bool ValidateString(ValidationInfo info, int nArgs = 1)
        {
            return ValidateString(info, nArgs, nArgs);
        }

        private static bool ValidateString(ValidationInfo info, int nMinArgs, int nMaxArgs)
        {
            // args holds all arguments joined by single spaces, so multi-argument options are
            // stored as one string.
            var args = GetArgs(info.Line, out int nArgs);
            // Runs before SetProperty, so a wrong argument count is reported as
            // ArgumentsOutOfRange and nothing is stored.
            CheckArgs(info, nArgs, nMinArgs, nMaxArgs);
            return info.Config.SetProperty(info.Name, args);
        }

        private static bool ValidateInt(ValidationInfo info, int nArgs = 1)
        {
            return ValidateInt(info, nArgs, nArgs);
        }

        private static bool ValidateInt(ValidationInfo info, int nMinArgs, int nMaxArgs)
        {
            // With the default count of 1, value is a single token. The count check comes first,
            // so "verb 3 4" reports a count error rather than an integer error.
            var value = GetArgs(info.Line, out int nArgs);
            CheckArgs(info, nArgs, nMinArgs, nMaxArgs);

            if (!int.TryParse(value, out var valueAsInt))
            {
                // This exception type is what IsValidOVPNConfig maps to
                // ConfigErrorMessage.NotAnInteger.
                throw new ArithmeticException($"Option {info.Name} excepts an integer");
            }

            return info.Config.SetProperty(info.Name, valueAsInt);
        }

        private static void CheckArgs(ValidationInfo info, int nArgs, int nMinArgs, int nMaxArgs)
        {
            if (nArgs < nMinArgs || nArgs > nMaxArgs)
            {
                throw new ArgumentOutOfRangeException($"Option {info.Name} supports {nMinArgs} - {nMaxArgs} arguments");
            }
        }

        /// <summary>
        /// Handles both forms of a certificate or key option. The first is an inline block from
        /// "&lt;name&gt;" to "&lt;/name&gt;" whose lines are concatenated. The second is a
        /// single-line option with exactly one argument, which is stored as given.
        /// </summary>
        private static bool ValidateCerts(ValidationInfo info)
        {
            var configSplit = info.ConfigSplit;
            var sb = new StringBuilder();

            // The opening line of an inline block reaches here because ParseLine stripped "<" and
            // ">" to find the option name. The check uses the raw line at _iterator.
            if (configSplit[_iterator].StartsWith("<" + info.Name))
            {
                //Read line by line until "</" + Name + ">" is found
                while (!configSplit[++_iterator].StartsWith("</" + info.Name + ">"))
                {
                    // Lines come from splitting on "\n", so each one lacks its newline, which is
                    // added back below. A trailing '\r' from CRLF input is kept.
                    var line = configSplit[_iterator];
                    // Lines starting with '#' inside the block are skipped and not included in the
                    // stored text.
                    if (!line.StartsWith('#'))
                    {
                        sb.Append(line);

                        if (!line.EndsWith('\n'))
                        {
                            sb.Append('\n');
                        }

                        // Stops before the pre-increment in the loop condition would run past the
                        // last line when no closing tag has appeared. FormatException maps to
                        // MissingClosingTag.
                        if (_iterator + 1 == configSplit.Length)
                        {
                            throw new FormatException("Missing closing tag for " + info.Name);
                        }
                    }
                }

            }
            else
            {
                var arg = GetArgs(info.Line, out int nArgs);
                if (nArgs != 1) throw new ArgumentOutOfRangeException(info.Name + " excepted 1 argument: <path>");
                sb.Append(arg);

                // Only tls-auth values get a newline appended in the single-line form; for ca,
                // cert and the other options the argument is stored unchanged.
                if (!arg.EndsWith('\n') && info.Line.StartsWith("tls-auth"))
                {
                    sb.Append('\n');
                }
            }

            // When the block form finishes, _iterator points at the closing tag, and the main
            // loop's increment moves past it.
            return info.Config.SetProperty(info.Name, sb.ToString());
        }

        /// <summary>
        /// Accepts "remote host [port] [protocol]". For example, "remote myhost 1194 udp" adds a
        /// RemoteServer with IP and Name "myhost", Port "1194" and Protocol "udp". Each remote line
        /// adds another entry, in file order.
        /// </summary>
        private static bool ValidateRemote(ValidationInfo info)
        {
            var args = GetArgs(info.Line, out int nArgs);

            switch (nArgs)
            {
                case 0:
                    // Every InvalidDataException, including these argument-count errors, is mapped
                    // by IsValidOVPNConfig to ConfigErrorMessage.InvalidPort.
                    throw new InvalidDataException("Remote option need 1 or 3 arguments (E.g. 'remote <host> <port> (optional)<protocol> ')");
                case 1:
                case 2:
                case 3:
                    // GetArgs already collapsed repeated spaces, so splitting on a single space
                    // gives one element per argument.
                    var ipPortProtocol = args.Split(" ");
                    var ip = ipPortProtocol[0];
                    var port = ipPortProtocol.Length >= 2 ? ipPortProtocol[1] : string.Empty;
                    var protocol = ipPortProtocol.Length >= 3 ? ipPortProtocol[2] : string.Empty;

                    // An omitted port is an empty string, which IsValidPort accepts.
                    if (!IsValidPort(port))
                    {
                        throw new InvalidDataException("Port for remote option is not valid, port: '" + port + "'");
                    }
                    info.Config.RemoteServers.Add(new RemoteServer() { IP = ip, Name = ip, Port = port, Protocol = protocol });
                    return true;
                default:
                    throw new InvalidDataException("Remote option only takes 2 or 3 arguments (E.g. 'remote <host> <port> (optional)<protocol> ')");
            }
        }

        private static bool ValidateRemoteCert(ValidationInfo info)
        {
            // GetArgsRemoteCerts takes everything after the first space. It accepts either one
            // token or a value wrapped in double quotes that may contain spaces, and returns an
            // empty string otherwise.
            var args = GetArgsRemoteCerts(info.Line.Trim());
            if (string.IsNullOrEmpty(args))
            {
                throw new ArgumentOutOfRangeException(info.Name + " excepted 1 argument: <auth-type|key-usage>");
            }
            return info.Config.SetProperty(info.Name, args);
        }

        private static bool ValidateAuth(ValidationInfo info)
        {
            // The whole trimmed line must equal "auth " plus a listed hash. The match is
            // case-sensitive and needs exactly one space, so "auth  SHA256" with two spaces is
            // rejected.
            var args = info.Line.Trim();
            foreach (var hash in Constants.CLIENT_GUIDEDIMPORT_HASHES)
            {
                if (args.Equals("auth " + hash))
                {
                    return ValidateString(info);
                }
            }
            throw new ArgumentException(@$"'{info.Line}' is not a valid value for 'auth'");

        }

        /// <summary>
        /// Takes either no argument or a path. With no argument, the stored value is the literal
        /// "auth-user-pass", and an inline block's credentials are read into _validatedConfig.
        /// </summary>
        private static bool ValidateAuthUserPass(ValidationInfo info)
        {
            var args = GetArgs(info.Line, out int nArgs);
            if (nArgs > 1)
            {
                throw new ArgumentOutOfRangeException("auth-user-pass excepted no or 1 argument: <path>");
            }

            if (nArgs == 0)
            {
                args = "auth-user-pass";
                ExtractUsernameAndPassword(info);
            }

            return info.Config.SetProperty(info.Name, args);
        }

        /// <summary>
        /// Reads the inline form "&lt;auth-user-pass&gt;", user line, password line,
        /// "&lt;/auth-user-pass&gt;". A plain "auth-user-pass" line has no block, so the method
        /// returns without reading anything.
        /// </summary>
        private static void ExtractUsernameAndPassword(ValidationInfo info)
        {
            if (info.Line.Trim().StartsWith("auth-user-pass")) return;

            // The closing tag must sit exactly three lines after the opening tag. For example,
            // with the opening tag at index 5, index 8 must be "</auth-user-pass>", and index 6
            // and index 7 give the username and password.
            if (_iterator + 3 >= info.ConfigSplit.Length || !info.ConfigSplit[_iterator + 3].Trim().Equals("</auth-user-pass>"))
            {
                throw new ArgumentException("Missing username, password or closing tag " + info.Name);
            }

            _validatedConfig.AuthUserPassUsername = info.ConfigSplit[_iterator + 1].TrimEnd('\r');
            _validatedConfig.AuthUserPassPassword = info.ConfigSplit[_iterator + 2].TrimEnd('\r');
            // Leaves _iterator on the closing tag, so the main loop's increment continues after
            // the block.
            _iterator += 3;
        }

        private static bool ValidateCipher(ValidationInfo info)
        {
            // Same exact, case-sensitive whole-line match as ValidateAuth, checked against the
            // allowed encryption list.
            var args = info.Line.Trim();
            foreach (var hash in Constants.CLIENT_GUIDEDIMPORT_ENCRYPTIONS)
            {
                if (args.Equals("cipher " + hash))
                {
                    return ValidateString(info);
                }
            }
            throw new ArgumentException(@$"'{info.Line}' is not a valid value for 'cipher'");
        }

        private static bool ValidateProto(ValidationInfo info)
        {
            var args = GetArgs(info.Line.Trim(), out int nArgs);
            if (nArgs != 1) throw new ArgumentOutOfRangeException(info.Name + " only supports 1 argument");
            // The protocol is compared in lower case, so "UDP" passes. ValidateString then stores
            // the argument with its original casing.
            if (!Constants.OVPN_SUPPORTED_PROTOCOLS.Contains(args.ToLower()))
            {
                throw new ArgumentException(@$"'{info.Line}' is not a valid value for 'proto'");
            }
            return ValidateString(info);
        }

        private static bool ValidateDev(ValidationInfo info)
        {
            // Only the exact trimmed line "dev tun" is accepted. Any other device type or any
            // extra spacing is rejected as WrongFormat.
            if (!info.Line.Trim().Equals("dev tun"))
            {
                throw new ArgumentException(@$"'{info.Line}' is not a valid value for 'dev'");
            }
            return ValidateString(info);
        }

        private static bool ValidateRedirectGateway(ValidationInfo info)
        {
            var args = GetArgs(info.Line, out int nArgs);
            if (nArgs > 8) throw new ArgumentOutOfRangeException(info.Name + " only supports up to 8 arguments");

            // With no arguments the option is stored as "1", so its presence is still recorded in
            // the config.
            if (string.IsNullOrEmpty(args))
            {
                args = "1";
            }

            return info.Config.SetProperty(info.Name, args);
        }

        /// <summary>
        /// Splits on spaces, dropping empty entries, and returns every token after the option name
        /// joined by single spaces. For example, "route a  b c" gives nArgs 3 and "a b c". A line
        /// with only the option name yields nArgs 0 and an empty string. Trim also strips a
        /// trailing '\r'.
        /// </summary>
        private static string GetArgs(string line, out int nArgs)
        {
            try
            {
                var split = line.Trim().Split(" ", StringSplitOptions.RemoveEmptyEntries);
                if (split.Length <= 1) throw new Exception();
                nArgs = split.Length - 1;

                return string.Join(" ", split[1..]);
            }
            catch (Exception)
            {
                nArgs = 0;
                return string.Empty;
            }
        }

        private static string GetArgsRemoteCerts(string line)
        {
            try
            {
                // Splits only at the first space, so a quoted value keeps its inner spaces.
                var split = line.Trim().Split(" ", 2);
                if (split.Length != 2) throw new Exception();

                var args = split[1].Trim();
                if (args.StartsWith('"') && args.EndsWith('"')) return args;
                // An unquoted value with an inner space splits into more than one piece and falls
                // through to the empty-string result.
                if (args.Split(" ").Length == 1) return args;

                throw new Exception();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static void ParseLine(string[] configSplit, ref string option, OVPNConfig config)
        {
            var line = configSplit[_iterator];
            // Blank or whitespace-only lines are skipped without touching the config.
            if (string.IsNullOrEmpty(line) || string.IsNullOrWhiteSpace(line))
            {
                return;
            }

            // The '\r' is removed so that CRLF files still match the keys in _options.
            option = line.Trim().Split(" ")[0].Replace("\r", "");
            if (option.StartsWith('<'))
            {
                // Turns an opening tag such as "<ca>" into "ca" so it uses the same validator as
                // the single-line form.
                option = option.Replace("<", "").Replace(">", "");
            }
            else if (option.StartsWith('#'))
            {
                // Comment lines outside inline blocks are kept verbatim in CommentedLines.
                config.CommentedLines.Add(line);
                return;
            }

            if (!_options.TryGetValue(option, out var callback))
            {
                // Unknown options are recorded without line endings and parsing continues. They do
                // not make the config invalid.
                config.UnsupportedOptions.Add(line.ReplaceLineEndings(""));
                return;
            }

            var info = new ValidationInfo()
            {
                Name = option,
                Line = line,
                Config = config,
                ConfigSplit = configSplit
            };

            // A validator that returns false, such as ValidateVersion with an unparsable version,
            // becomes a plain Exception and is reported as ConfigErrorMessage.Other.
            if (!callback(info)) throw new Exception("Error while parsing option " + option);
        }

        /// <summary>
        /// Returns on the first failing line, so later lines are not checked. On success the shared
        /// _validatedConfig is returned with Valid, InlineCerts and Config set.
        /// </summary>
        public static ValidatedConfig IsValidOVPNConfig(string configString)
        {
            _validatedConfig = new ValidatedConfig();

            var configInfo = new OVPNConfig();
            // Splitting only on "\n" leaves '\r' on CRLF lines. The individual parsers trim it or
            // match with prefixes.
            var configSplit = configString.Split("\n");
            _iterator = 0;

            while (_iterator < configSplit.Length)
            {
                // Reset for each line so a failure reports the option of the current line. It
                // stays empty if the error occurs before the option is known.
                string option = string.Empty;
                try
                {
                    ParseLine(configSplit, ref option, configInfo);
                }
                catch (InvalidDataException e)
                {
                    return OnError(option, ConfigErrorMessage.InvalidPort, e);
                }
                catch (ArgumentOutOfRangeException e)
                {
                    return OnError(option, ConfigErrorMessage.ArgumentsOutOfRange, e);
                }
                catch (FormatException e)
                {
                    return OnError(option, ConfigErrorMessage.MissingClosingTag, e);
                }
                catch (ArithmeticException e)
                {
                    return OnError(option, ConfigErrorMessage.NotAnInteger, e);
                }
                catch (ArgumentException e)
                {
                    return OnError(option, ConfigErrorMessage.WrongFormat, e);
                }
                catch (Exception e)
                {
                    return OnError(option, ConfigErrorMessage.Other, e);
                }
                _iterator++;
            }

            // Setting both tun-mtu and link-mtu to nonzero values is rejected. This result is a
            // new object, so credentials already gathered in _validatedConfig are not part of it.
            if (configInfo.TunMtu != 0 && configInfo.LinkMtu != 0)
            {
                return new ValidatedConfig()
                {
                    Valid = false,
                    Error = new ConfigError()
                    {
                        Message = ConfigErrorMessage.MTUMutualExclusive,
                        LogMessage = "Tun-mtu and Link-mtu are mutual exclusive",
                    }
                };
            }

            // Runs only after every line parsed successfully. missingOption names the first
            // required option that is absent.
            var valid = CheckMissingRequiredOption(configInfo, out var hasInlineCerts, out var missingOption);

            _validatedConfig.Valid = valid;
            _validatedConfig.InlineCerts = hasInlineCerts;
            _validatedConfig.Config = configInfo;
            _validatedConfig.Error = valid ? null : new ConfigError()
            {
                Message = ConfigErrorMessage.MissingRequiredOption,
                Option = missingOption,
                LogMessage = $"Missing required option '{missingOption}'"
            };

            return _validatedConfig;
        }

        /// <summary>
        /// Checks required options in Constants order and stops at the first one that is null, an
        /// empty string, an empty RemoteServer list or of any other type. For that reason
        /// hasInlineCerts only reflects options checked before a failure.
        /// </summary>
        private static bool CheckMissingRequiredOption(OVPNConfig configInfo, out bool hasInlineCerts, out string missingOption)
        {
            missingOption = string.Empty;
            hasInlineCerts = false;

            foreach (var option in Constants.OVPN_REQUIRED_OPTIONS)
            {
                try
                {
                    var propertyInfo = configInfo.GetPropertyValue(option) ?? throw new Exception();
                    var type = propertyInfo.GetType();

                    if (type == typeof(List<RemoteServer>))
                    {
                        if ((propertyInfo as List<RemoteServer>)!.Count == 0)
                        {
                            throw new Exception();
                        }

                    }
                    else if (type == typeof(string))
                    {
                        var propertyString = (propertyInfo as string)!;

                        if (propertyString.Equals(string.Empty))
                        {
                            throw new Exception();
                        }
                        // A PEM header in any checked string property, which only the inline block
                        // form produces, marks the config as having inline certificates.
                        if (propertyString.StartsWith("-----BEGIN"))
                        {
                            hasInlineCerts = true;
                        }
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                catch (Exception)
                {
                    missingOption = option;
                    return false;
                }
            }
            return true;
        }

        private static ValidatedConfig OnError(string option, ConfigErrorMessage errorMessage, Exception e)
        {
            return new ValidatedConfig()
            {
                Valid = false,
                Error = new ConfigError()
                {
                    Message = errorMessage,
                    Option = option,
                    Line = _iterator + 1,
                    Exception = e,
                    LogMessage = e.Message
                }
            };
        }

        private static bool ValidateVersion(ValidationInfo info)
        {
            var args = GetArgs(info.Line, out int nArgs);
            CheckArgs(info, nArgs, 1, 1);

            // Version.TryParse needs two to four dot-separated numeric parts, so "2.6" passes and
            // "2" fails.
            var success = Version.TryParse(args, out _);
            if (success)
            {
                info.Config.SetProperty(info.Name, args);
            }
            return success;
        }

        public static bool IsValidPort(string port)
        {
            // An empty port counts as valid because the port is optional in remote lines.
            if (string.IsNullOrEmpty(port))
            {
                return true;
            }

            if (!int.TryParse(port, out var portNumber))
            {
                return false;
            }

            // Accepts 1 to 65535; 0 and negative numbers are rejected.
            if (portNumber <= 0 || portNumber > 65535)
            {
                return false;
            }

            return true;
        }

        public static bool IsValidCIDR(string cidr)
        {
            if (string.IsNullOrEmpty(cidr))
            {
                return false;
            }

            if (!int.TryParse(cidr, out var cidrNumber))
            {
                return false;
            }

            // The upper bound of 128 allows IPv6 prefix lengths as well as IPv4 prefix lengths up
            // to 32.
            if (cidrNumber < 0 || cidrNumber > 128)
            {
                return false;
            }

            return true;
        }

        public static bool IsValidIp(string _ip)
        {
            var ip = _ip.Trim();

            // Immediately return false if the IP does not contain any possible valid characters
            if (!ip.Contains('.') && !ip.Contains(':')) return false;

            // Validate IPV4 because IPAddress.TryParse does not check if the length is maximum 4
            if (ip.Contains('.'))
            {
                // For example, "1.2.3" would be accepted by IPAddress.TryParse as a short form,
                // but it has two dots and is rejected here.
                if (ip.Count(c => c == '.') != 3) return false;
            }

            // Validate
            if (IPAddress.TryParse(ip, out _)) return true;

            if (ip.Equals("0.0.0.0")) return true;

            return false;
        }
    }
}
