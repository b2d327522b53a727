/*
 * Holds a connection in its stored string form and rebuilds a typed Connection in ToConnection. A
 * flag is true only for an exact "True". Keys, certificates, credentials and the PIN go through
 * SecureStringConverter, and Config is parsed according to ImportType. The JSON-encoded Context
 * and exclusion lists are deserialized with Newtonsoft.Json and fall back to empty objects.
 */
using Newtonsoft.Json;
using Solvelia.SSLVPN.Extensions;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Utilities;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Solvelia.SSLVPN.DTOs
{
    /// <summary>
    /// Represents the stored form of a connection, with every value kept as a string.
    /// </summary>
    public class ConnectionDTO
    {
        /// <summary>
        /// Marks Id as the entity key for data-annotation-aware storage.
        /// </summary>
        [Key]
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// Serialized configuration whose format depends on ImportType: JSON for OpenVPN, and JSON
        /// or plain WireGuard text otherwise.
        /// </summary>
        public string Config { get; set; } = string.Empty;
        public string RootCa { get; set; } = string.Empty;
        public string PublicKey { get; set; } = string.Empty;
        public string PrivateKey { get; set; } = string.Empty;
        public string IsSystemConnection { get; set; } = string.Empty;
        public string IsCloudControlled { get; set; } = string.Empty;
        public string IsDeactivated { get; set; } = string.Empty;
        public string IsFavorite { get; set; } = string.Empty;
        public string ConnectOnStartup { get; set; } = string.Empty;
        public string AutoReconnect { get; set; } = string.Empty;
        public string PreLogon { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        public string UserPass { get; set; } = string.Empty;
        public string Pin { get; set; } = string.Empty;
        public string ForcePin { get; set; } = string.Empty;
        /// <summary>
        /// Enum name as text. ParseType turns an empty or unrecognised value into Ovpn.
        /// </summary>
        public string ImportType { get; set; } = string.Empty;
        /// <summary>
        /// JSON array of strings, deserialized into a list in ToConnection.
        /// </summary>
        public string ExcludedSSIDs { get; set; } = string.Empty;
        public string ExcludedIPs { get; set; } = string.Empty;
        public string Context { get; set; } = string.Empty;
        public string Version { get; set; } = string.Empty;
        public string TlsCryptKey { get; set; } = string.Empty;
        public string TlsAuthKey { get; set; } = string.Empty;

        /// <summary>
        /// Converts the stored values into a <see cref="Connection"/> instance.
        /// </summary>
        /// <returns>The connection.</returns>
        public Connection ToConnection()
        {
            // Config is null when parsing fails, because GetConnectionConfig catches errors and
            // returns null. HasUserName and HasUserPass come from the plain string length before
            // conversion, so an empty stored value gives false. For Context and the two lists, an
            // empty string or "null" deserializes to null and is replaced by a new empty instance,
            // while malformed JSON throws out of this method.
            return new Connection
            {
                Id = Id,
                Name = Name,
                Config = Config.GetConnectionConfig(ImportType),
                RootCa = SecureStringConverter.ConvertToSecureString(RootCa),
                PublicKey = SecureStringConverter.ConvertToSecureString(PublicKey),
                PrivateKey = SecureStringConverter.ConvertToSecureString(PrivateKey),
                IsSystemConnection = IsSystemConnection.Equals(bool.TrueString),
                IsCloudControlled = IsCloudControlled.Equals(bool.TrueString),
                IsDeactivated = IsDeactivated.Equals(bool.TrueString),
                IsFavorite = IsFavorite.Equals(bool.TrueString),
                ConnectOnStartup = ConnectOnStartup.Equals(bool.TrueString),
                AutoReconnect = AutoReconnect.Equals(bool.TrueString),
                PreLogon = PreLogon.Equals(bool.TrueString),
                HasUserName = UserName.Length > 0,
                HasUserPass = UserPass.Length > 0,
                UserName = SecureStringConverter.ConvertToSecureString(UserName),
                UserPass = SecureStringConverter.ConvertToSecureString(UserPass),
                ImportType = ImportType.ParseType(),
                Context = JsonConvert.DeserializeObject<ConnectionContext>(Context) ?? new ConnectionContext(),
                ExcludedSSIDs = JsonConvert.DeserializeObject<List<string>>(ExcludedSSIDs) ?? new List<string>(),
                ExcludedIPs = JsonConvert.DeserializeObject<List<string>>(ExcludedIPs) ?? new List<string>(),
                Pin = SecureStringConverter.ConvertToSecureString(Pin),
                ForcePin = ForcePin.Equals(bool.TrueString),
                Version = Version,
                TlsCryptKey = SecureStringConverter.ConvertToSecureString(TlsCryptKey),
                TlsAuthKey = SecureStringConverter.ConvertToSecureString(TlsAuthKey)
            };
        }
    }
}
