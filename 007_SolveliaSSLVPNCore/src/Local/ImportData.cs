/*
 * Builds ConnectionDTO records from OpenVPN and WireGuard config files, and reads certificate or
 * key files into SecureString. FromOvpn reads the file once to choose a path. If it finds an
 * [inline] marker or a complete certificate block it uses InlineCerts; otherwise SeperatedCerts
 * walks the config line by line, loads each referenced ca, cert, key, tls-crypt or tls-auth file
 * into the DTO and rewrites that line as "name [inline]". Both paths send the rebuilt text to the
 * injected validator and store the parsed config as JSON. Failures are logged and end in an empty
 * ConnectionDTO instead of an exception.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Solvelia.SSLVPN.Common;
using Solvelia.SSLVPN.Core.Validation;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Verification;
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;

namespace Solvelia.SSLVPN.Core.Local
{
    internal class ImportData : IImportData
    {
        private readonly IClientLogger _logger;
        private readonly IValidation _validator;

        /// <summary>
        /// These two fields are set only by OpenFileDialog, to the full path and the bare file name
        /// of the last confirmed selection. A cancelled dialog leaves both at their previous
        /// values.
        /// </summary>
        public string rootPathOFPP = string.Empty;
        public string fileNameOFPP = string.Empty;

        public ImportData(IClientLogger logProvider, IValidation configValidation)
        {
            _logger = logProvider;
            _validator = configValidation;
        }

        /// <summary>
        /// Checks if an openvpn configuration should be imported in inline mode, because it
        /// has inline certificates.
        /// </summary>
        /// <param name="path">Path to openvpn configurtion</param>
        private static bool ContainsInlineCert(string path)
        {
            using (StreamReader configReader = new StreamReader(path))
            {
                string text = configReader.ReadToEnd();
                // The whole file is read as one string. A file that holds a key block but neither
                // a certificate block nor the text [inline] still takes the separated-file path.
                return text.Contains("[inline]") || (text.Contains("-----BEGIN CERTIFICATE") && text.Contains("-----END CERTIFICATE"));
            }
        }

        /// <summary>
        /// Removes quotations from the line.
        /// </summary>
        /// <param name="row"></param>
        private static string RemoveQuotions(string row)
        {
            // Only double quotes are removed, wherever they sit in the line, so ca "my.crt"
            // becomes ca my.crt. A line starting with remote-cert keeps its quotes.
            if (row.Trim().StartsWith("remote-cert"))
            {
                return row;
            }

            return row.Replace("\"", string.Empty) ?? string.Empty;
        }

        /// <summary>
        /// The option name and one space are stripped, so "ca ca.crt" gives "ca.crt". A value that
        /// is not rooted is taken as relative to the config's folder. A rooted value is returned
        /// as written.
        /// </summary>
        private static string CheckForPath(string dir, string row, string type)
        {
            string path = row.Replace($"{type} ", string.Empty);

            // Example: with dir C:\cfg, the row "tls-auth ta.key 1" becomes "ta.key 1". Cutting
            // the direction suffix leaves "ta.key", and the method returns C:\cfg\ta.key.
            if (type == "tls-auth" && (path.EndsWith(" 0") || path.EndsWith(" 1")))
            {
                path = path.Substring(0, path.Length - 2);
            }

            // A relative value resolves against the folder of the .ovpn file, not the process
            // working directory.
            if (!Path.IsPathRooted(path))
            {
                return Path.Combine(dir, path);
            }

            return path;
        }

        /// <summary>
        /// Returns true once the referenced file exists, passes the check that applies to it, is
        /// copied into the DTO field for the option, and the line is replaced by "name [inline]".
        /// Returns false, with the reason logged, when any step throws; SeperatedCerts then
        /// abandons the import.
        /// </summary>
        private bool HandleCerts(string name, StringBuilder config, ConnectionDTO conn, string dir, string row)
        {
            try
            {
                string certPath = CheckForPath(dir, row, name);

                _logger.LogInfo($"Import Connection - Trying to read {name} from {certPath}");

                if (string.IsNullOrEmpty(certPath) || !File.Exists(certPath))
                {
                    throw new Exception($"Import Connection - {name} file does not exists in {certPath}");
                }

                bool validationRequired(string name) => !(name.Equals("tls-crypt") || name.Equals("tls-auth"));
                bool keyFileNotSupported(string name) => !name.Equals("key");

                // Only ca and cert must pass x509 validation; tls-crypt, tls-auth and key are
                // exempt. Because & does not short-circuit, Validate is still called for every
                // option, but its result counts only for ca and cert.
                if (validationRequired(name) & keyFileNotSupported(name) & !_validator.Validate("x509", certPath))
                {
                    throw new Exception($"Import Connection - Validation for x509 certificate failed, invalid {name} key");
                }

                _logger.LogInfo($"Import Connection - Found valid {name}");

                // FromFile returns an empty string on a read error instead of throwing, so an
                // unreadable file yields an empty field rather than a failure.
                string data = FromFile(certPath);

                // Each option maps to one DTO field. A second line with the same option overwrites
                // the earlier value and still appends another "name [inline]" line.
                switch (name)
                {
                    case "key": conn.PrivateKey = data; break;
                    case "ca": conn.RootCa = data; break;
                    case "cert": conn.PublicKey = data; break;
                    case "tls-crypt": conn.TlsCryptKey = data; break;
                    case "tls-auth": conn.TlsAuthKey = data; break;
                }

                config.AppendLine($"{name} [inline]");

                return true;
            }
            catch (Exception exc)
            {
                _logger.LogError(exc.Message);

                return false;
            }
        }

        /// <summary>
        /// The two ref flags track open &lt;tls-crypt&gt; and &lt;tls-auth&gt; blocks across calls,
        /// and the caller keeps them for the whole file. The method returns true only for a line
        /// that is neither a block tag nor inside a block, meaning the caller should copy it.
        /// Inside a block, each line is appended to the matching key followed by a newline. The
        /// closing tag writes "tls-crypt [inline]" or "tls-auth [inline]" in place of the block.
        /// </summary>
        private static bool HandleTlsKeyOptions(string option, string row, ConnectionDTO connectionDTO, StringBuilder config, ref bool isTlsCryptKey, ref bool isTlsAuthKey)
        {
            if (option.Equals("<tls-crypt>"))
            {
                isTlsCryptKey = true;
                return false;
            }

            if (option.Equals("</tls-crypt>"))
            {
                isTlsCryptKey = false;
                config.AppendLine("tls-crypt [inline]");
                return false;
            }

            // The tls-crypt flag is tested before the tls-auth tags, so while a tls-crypt block is
            // open every line except its closing tag goes into TlsCryptKey, even a <tls-auth> tag.
            if (isTlsCryptKey)
            {
                connectionDTO.TlsCryptKey += row + "\n";
                return false;
            }

            if (option.Equals("<tls-auth>"))
            {
                isTlsAuthKey = true;
                return false;
            }

            if (option.Equals("</tls-auth>"))
            {
                isTlsAuthKey = false;
                config.AppendLine("tls-auth [inline]");
                return false;
            }

            if (isTlsAuthKey)
            {
                connectionDTO.TlsAuthKey += row + "\n";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tri-state result for the line loop. Null means a referenced file failed and the import
        /// must stop; false means the line was consumed as a file reference; true means it is not
        /// one of the five file options.
        /// </summary>
        private bool? HandleCertOptions(string option, StringBuilder config, ConnectionDTO connectionDTO, string dir, string row)
        {
            bool isCertOrKey = option.Equals("ca") || option.Equals("cert") || option.Equals("key");
            bool isTlsKey = option.Equals("tls-crypt") || option.Equals("tls-auth");

            if (isCertOrKey || isTlsKey)
            {
                if (!HandleCerts(option, config, connectionDTO, dir, row))
                {
                    return null;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Lines are trimmed, blank lines and lines starting with "##" are dropped, quotes are
        /// stripped, and the text before the first space is taken as the option. File options go to
        /// HandleCertOptions, tls blocks to HandleTlsKeyOptions, and every other line is copied
        /// unchanged. Any failure is logged and returns null.
        /// </summary>
        private ConnectionDTO SeperatedCerts(string path, string name, bool isSystemConnection)
        {
            try
            {
                string dir = Path.GetDirectoryName(path) ?? throw new ArgumentNullException();
                StringBuilder config = new StringBuilder();
                ConnectionDTO connectionDTO = NewDefaultConnectionDTO(name, isSystemConnection);
                using (StreamReader configReader = File.OpenText(path))
                {
                    string row = string.Empty;
                    bool isTlsCryptKey = false, isTlsAuthKey = false;

                    while ((row = configReader.ReadLine()) != null)
                    {
                        string cleanRow = row.Trim();

                        // This skip runs before block tracking, so "##" lines inside a key block
                        // are also left out of the key.
                        if (string.IsNullOrEmpty(cleanRow) || cleanRow.StartsWith("##"))
                        {
                            continue;
                        }

                        string sanitizedRow = RemoveQuotions(cleanRow);
                        // The split is on a single space only, so an option followed by a tab
                        // keeps the rest of the line in its name and matches no file option.
                        string option = sanitizedRow.Split(" ")[0];

                        bool? certOptionHandlingResult = HandleCertOptions(option, config, connectionDTO, dir, sanitizedRow);

                        if (certOptionHandlingResult is null)
                        {
                            return null;
                        }

                        if (certOptionHandlingResult == false)
                        {
                            continue;
                        }

                        if (HandleTlsKeyOptions(option, sanitizedRow, connectionDTO, config, ref isTlsCryptKey, ref isTlsAuthKey))
                        {
                            config.AppendLine(sanitizedRow.Trim());
                        }
                    }
                }

                string fullConfig = config.ToString();

                if (string.IsNullOrEmpty(fullConfig))
                {
                    throw new Exception($"Could not fetch data for config, because full config was (null)");
                }

                var validatedConfig = _validator.IsValidOVPNConfig(fullConfig.TrimEnd('\n'));
                if (!validatedConfig.Valid)
                {
                    // Rethrowing as InvalidDataException sends the failure to the first catch
                    // below, which logs it as an invalid config rather than a generic error.
                    throw new InvalidDataException(validatedConfig.Error?.LogMessage);
                }

                if (HasEmptyPort(validatedConfig))
                {
                    _logger.LogWarning($"Imported connection '{connectionDTO.Name}s' has no port in 'remote' option, default port 1194 will be used.");
                }

                // The DTO stores the parsed config object serialized to JSON, not the rebuilt
                // text. The credentials come from the validator's reading of auth-user-pass.
                connectionDTO.Config = JsonConvert.SerializeObject(validatedConfig.Config);
                connectionDTO.ImportType = ImportTypeEnum.Ovpn.ToString();
                connectionDTO.UserName = validatedConfig.AuthUserPassUsername;
                connectionDTO.UserPass = validatedConfig.AuthUserPassPassword;

                return connectionDTO;
            }
            catch (InvalidDataException ir)
            {
                _logger.LogError($"Failed importing connection due to invalid config: '{ir.Message}'");
                return null;
            }
            catch (Exception exc)
            {
                _logger.LogError($"Import Connection - Something went wrong! Error: {exc.Message}");
                return null;
            }
        }

        /// <summary>
        /// Returns true as soon as one remote has a port equal to the empty string. A null Config,
        /// or ports that are null rather than empty, give false.
        /// </summary>
        private bool HasEmptyPort(ValidatedConfig validatedConfig)
        {
            if (validatedConfig.Config != null)
            {
                foreach (var remote in validatedConfig.Config.RemoteServers)
                {
                    if (remote.Port == string.Empty)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Each call creates a new Guid Id. Flags are stored as the text "True" or "False", and the
        /// credentials start empty.
        /// </summary>
        private static ConnectionDTO NewDefaultConnectionDTO(string name, bool isSystemConnection) => new ConnectionDTO
        {
            Id = Guid.NewGuid().ToString(),
            Name = name,
            UserName = string.Empty,
            UserPass = string.Empty,
            IsSystemConnection = isSystemConnection.ToString(),
            IsCloudControlled = false.ToString(),
            IsDeactivated = false.ToString(),
            ConnectOnStartup = false.ToString(),
            AutoReconnect = false.ToString(),
            IsFavorite = false.ToString(),
        };

        /// <summary>
        /// Moves the key material from the parsed config into the DTO and leaves "[inline]" markers
        /// in its place, so the JSON later serialized from ovpnConfig holds markers instead of
        /// keys. Ca, Cert and Key are always moved, even when empty; the tls keys move only when
        /// present.
        /// </summary>
        private static void SetInlineTlsCerts(OVPNConfig ovpnConfig, ConnectionDTO connectionDTO)
        {
            connectionDTO.RootCa = ovpnConfig.Ca;
            connectionDTO.PublicKey = ovpnConfig.Cert;
            connectionDTO.PrivateKey = ovpnConfig.Key;

            ovpnConfig.Ca = "[inline]";
            ovpnConfig.Key = "[inline]";
            ovpnConfig.Cert = "[inline]";

            if (!string.IsNullOrEmpty(ovpnConfig.TlsCrypt))
            {
                connectionDTO.TlsCryptKey = ovpnConfig.TlsCrypt;
                ovpnConfig.TlsCrypt = "[inline]";
            }

            if (!string.IsNullOrEmpty(ovpnConfig.TlsAuth))
            {
                connectionDTO.TlsAuthKey = ovpnConfig.TlsAuth;
                ovpnConfig.TlsAuth = "[inline]";
            }
        }

        /// <summary>
        /// Unlike SeperatedCerts, every kept line is copied as it is, minus quotes. The validator
        /// alone parses the inline blocks, and no other file is read.
        /// </summary>
        private ConnectionDTO? InlineCerts(string path, string name, bool isSystemConnection)
        {
            try
            {
                if (Path.GetDirectoryName(path) == null)
                {
                    throw new ArgumentNullException();
                }

                StringBuilder config = new StringBuilder();
                ConnectionDTO connectionDTO = NewDefaultConnectionDTO(name, isSystemConnection);

                using (StreamReader configReader = new StreamReader(path))
                {
                    string row = string.Empty;

                    while ((row = configReader.ReadLine()) != null)
                    {
                        string cleanRow = row.Trim();

                        if (string.IsNullOrEmpty(cleanRow) || cleanRow.StartsWith("##"))
                        {
                            continue;
                        }

                        string sanitizedRow = RemoveQuotions(cleanRow);
                        config.AppendLine(sanitizedRow.TrimStart());
                    }
                }

                string fullConfig = config.ToString();
                if (string.IsNullOrEmpty(fullConfig))
                {
                    throw new Exception($"Could not fetch data for config, because full config was null");
                }

                var validatedConfig = _validator.IsValidOVPNConfig(fullConfig.TrimEnd('\n'));
                if (!validatedConfig.Valid)
                {
                    throw new InvalidDataException(validatedConfig.Error?.LogMessage);
                }

                if (validatedConfig.Config == null)
                {
                    throw new Exception($"Config was null");
                }

                if (HasEmptyPort(validatedConfig))
                {
                    _logger.LogWarning($"Imported connection '{connectionDTO.Name}s' has no port in 'remote' option, default port 1194 will be used.");
                }

                // If the validator returns another config type, the cast throws
                // InvalidCastException, which the general catch turns into null.
                var ovpnConfig = (OVPNConfig)validatedConfig.Config;

                // Without inline certificates reported, the config is serialized with the values
                // as parsed.
                if (validatedConfig.InlineCerts)
                {
                    SetInlineTlsCerts(ovpnConfig, connectionDTO);
                }

                connectionDTO.Config = JsonConvert.SerializeObject(ovpnConfig);
                connectionDTO.ImportType = ImportTypeEnum.Ovpn.ToString();
                connectionDTO.UserName = validatedConfig.AuthUserPassUsername;
                connectionDTO.UserPass = validatedConfig.AuthUserPassPassword;

                return connectionDTO;
            }
            catch (InvalidDataException ir)
            {
                _logger.LogError($"Failed importing connection due to invalid config: '{ir.Message}'");
                return null;
            }
            catch (Exception exc)
            {
                _logger.LogError($"Import Connection - Something went wrong! Error: {exc.Message}");
                return null;
            }
        }

        /// <summary>
        /// Decodes the whole file as UTF-8 into a SecureString one character at a time, then zeroes
        /// the byte and char arrays that held the plain text.
        /// </summary>
        private static SecureString ReadCert(string path)
        {
            SecureString certificate = new SecureString();

            using (Stream stream = File.OpenRead(path))
            {
                byte[] buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                char[] bytes = Encoding.UTF8.GetChars(buffer);
                foreach (char item in bytes)
                {
                    certificate.AppendChar(item);
                }
                Array.Clear(buffer, 0, buffer.Length);
                Array.Clear(bytes, 0, bytes.Length);
            }

            return certificate;
        }

        /// <summary>
        /// Reads certificate from a file.
        /// </summary>
        /// <param name="path">Path to cert/key files</param>
        /// <param name="type">Type of cert file x509/rsa</param>
        /// <param name="validate">Check if certificate is valid</param>
        private SecureString GetCertificate(string path, string type, bool validate = true)
        {
            // Throws IOException for a missing file and CryptographicException when validation is
            // requested and fails. Nothing is caught here, so callers of the four wrappers below
            // receive these exceptions.
            if (!File.Exists(path))
            {
                throw new IOException();
            }

            if (validate && !_validator.Validate(type, path))
            {
                throw new CryptographicException();
            }

            return ReadCert(path);
        }

        /// <summary>
        /// Root CA and public key are both checked as x509 and the private key as rsa. GetTlsKey
        /// skips validation, so its empty type is never used.
        /// </summary>
        public SecureString GetCertificateRootCA(string path) => GetCertificate(path, "x509", true);
        public SecureString GetCertificatePrivateKey(string path) => GetCertificate(path, "rsa", true);
        public SecureString GetCertificatePublicKey(string path) => GetCertificate(path, "x509", true);
        public SecureString GetTlsKey(string path) => GetCertificate(path, string.Empty, false);

        /// <summary>
        /// Returns the full text, or an empty string with the error logged; it does not throw.
        /// </summary>
        public string FromFile(string originPath)
        {
            try
            {
                using (StreamReader configReader = new StreamReader(originPath))
                {
                    return configReader.ReadToEnd();
                }
            }
            catch (Exception exception)
            {
                _logger.LogError($"ImportData - Something went wrong! Error: {exception.Message}");
                return string.Empty;
            }
        }

        public ConnectionDTO FromOvpn(string path, string name, bool isSystemConnection)
        {
            // A failed import on either path gives a new ConnectionDTO with default members, so
            // failure shows up as an unset DTO rather than null.
            if (ContainsInlineCert(path))
            {
                return InlineCerts(path, name, isSystemConnection) ??
                       new ConnectionDTO();
            }

            return SeperatedCerts(path, name, isSystemConnection) ??
                   new ConnectionDTO();
        }

        /// <summary>
        /// Returns null when the file fails validation. When it validates but has no config or
        /// yields no text, the result is an empty ConnectionDTO instead.
        /// </summary>
        public ConnectionDTO? FromWireguard(string path, string name, bool isSystemConnection)
        {
            ConnectionDTO connectionDTO = NewDefaultConnectionDTO(name, isSystemConnection);
            connectionDTO.ImportType = ImportTypeEnum.Wireguard.ToString();

            var result = Common.WireguardConfigValidation.GetConfigurationByPath(path);
            if (!result.Valid)
            {
                return null;
            }

            if (result.Config == null)
            {
                return new ConnectionDTO();
            }

            var wireguardConfig = (WireguardConfig)result.Config;

            var builtConfig = wireguardConfig.AsString(false, false);

            if (string.IsNullOrEmpty(builtConfig))
            {
                return new ConnectionDTO();
            }

            connectionDTO.Config = builtConfig;
            // The WireGuard values reuse the OpenVPN-named fields: Key goes to PrivateKey, Cert to
            // PublicKey, and the preshared key to RootCa.
            connectionDTO.PrivateKey = wireguardConfig.Key;
            connectionDTO.PublicKey = wireguardConfig.Cert;
            connectionDTO.RootCa = wireguardConfig.PresharedKey;

            wireguardConfig.Key = "*";
            wireguardConfig.PresharedKey = "*";

            return connectionDTO;
        }

        /// <summary>
        /// Open file explorer of OS to select a cert
        /// </summary>
        /// <param name="title">Select file title</param>
        /// <param name="filter">List of possible files</param>
        /// <param name="directory">Current directory</param>
        public string OpenFileDialog(string title, string filter, string directory)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = title,
                Filter = filter,
                InitialDirectory = directory,
                RestoreDirectory = true,
            };

            // ShowDialog returns bool?, so both cancel (false) and null count as no selection, and
            // the method returns an empty string.
            if (openFileDialog.ShowDialog() == true)
            {
                rootPathOFPP = openFileDialog.FileName;
                fileNameOFPP = openFileDialog.SafeFileName;

                return rootPathOFPP;
            }

            return string.Empty;
        }
    }
}
