using System.Security;
using System.Text;
using Newtonsoft.Json;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Extensions;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.DTOs
{
    /// <summary>
    /// The form of a connection sent over the pipe: the secrets in SecureStrings, the lists as
    /// lists and every other value as a string, named as in <see cref="ConnectionDTO"/>.
    /// </summary>
    public class ConnectionSafeDTO : IBinarySerializable, IDisposable
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Config { get; set; } = string.Empty;
        public SecureString? RootCa { get; set; }
        public SecureString? PublicKey { get; set; }
        public SecureString? PrivateKey { get; set; }
        public string IsSystemConnection { get; set; } = string.Empty;
        public string IsCloudControlled { get; set; } = string.Empty;
        public string IsDeactivated { get; set; } = string.Empty;
        public string IsFavorite { get; set; } = string.Empty;
        public string ConnectOnStartup { get; set; } = string.Empty;
        public string AutoReconnect { get; set; } = string.Empty;
        public string PreLogon { get; set; } = string.Empty;
        public SecureString? UserName { get; set; }
        public SecureString? UserPass { get; set; }
        public SecureString? Pin { get; set; }
        public string ForcePin { get; set; } = string.Empty;
        public string ImportType { get; set; } = string.Empty;
        public List<string> ExcludedSSIDs { get; set; } = [];
        public List<string> ExcludedIPs { get; set; } = [];
        public string Context { get; set; } = string.Empty;
        public string Version { get; set; } = string.Empty;
        public SecureString? TlsCryptKey { get; set; }
        public SecureString? TlsAuthKey { get; set; }

        /// <summary>
        /// Converts into a <see cref="Connection"/>; the secrets are copied.
        /// </summary>
        public Connection ToConnection()
        {
            return new Connection
            {
                Id = Id,
                Name = Name,
                Config = Config.GetConnectionConfig(ImportType),
                RootCa = RootCa?.Copy() ?? new SecureString(),
                PublicKey = PublicKey?.Copy() ?? new SecureString(),
                PrivateKey = PrivateKey?.Copy() ?? new SecureString(),
                IsSystemConnection = IsSystemConnection.Equals(bool.TrueString),
                IsCloudControlled = IsCloudControlled.Equals(bool.TrueString),
                IsDeactivated = IsDeactivated.Equals(bool.TrueString),
                IsFavorite = IsFavorite.Equals(bool.TrueString),
                ConnectOnStartup = ConnectOnStartup.Equals(bool.TrueString),
                AutoReconnect = AutoReconnect.Equals(bool.TrueString),
                PreLogon = PreLogon.Equals(bool.TrueString),
                HasUserName = UserName?.Length > 0,
                HasUserPass = UserPass?.Length > 0,
                UserName = UserName?.Copy() ?? new SecureString(),
                UserPass = UserPass?.Copy() ?? new SecureString(),
                Pin = Pin?.Copy() ?? new SecureString(),
                ForcePin = ForcePin.Equals(bool.TrueString),
                ImportType = ImportType.ParseType(),
                ExcludedSSIDs = [.. ExcludedSSIDs],
                ExcludedIPs = [.. ExcludedIPs],
                Context = (string.IsNullOrEmpty(Context) ? null : JsonConvert.DeserializeObject<ConnectionContext>(Context)) ?? new ConnectionContext(),
                Version = Version,
                TlsCryptKey = TlsCryptKey?.Copy() ?? new SecureString(),
                TlsAuthKey = TlsAuthKey?.Copy() ?? new SecureString()
            };
        }

        /// <summary>
        /// The OpenVPN config for export, with certificates and keys inline and without the
        /// user's credentials, as UTF-8 bytes into <paramref name="bytes"/>.
        /// </summary>
        public void GetSslVpnExportBytes(ref byte[]? bytes)
        {
            bytes = Encoding.UTF8.GetBytes(ToConnection().BuildOvpnConfigString(withCredentials: false));
        }

        /// <summary>
        /// The WireGuard config for export, with its keys, as UTF-8 bytes into <paramref name="bytes"/>.
        /// </summary>
        public void GetWgExportBytes(ref byte[]? bytes)
        {
            bytes = Encoding.UTF8.GetBytes(ToConnection().BuildWgConfigString());
        }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Id);
            writer.Write(Name);
            writer.Write(Config);
            WriteSecure(writer, RootCa);
            WriteSecure(writer, PublicKey);
            WriteSecure(writer, PrivateKey);
            writer.Write(IsSystemConnection);
            writer.Write(IsCloudControlled);
            writer.Write(IsDeactivated);
            writer.Write(IsFavorite);
            writer.Write(ConnectOnStartup);
            writer.Write(AutoReconnect);
            writer.Write(PreLogon);
            WriteSecure(writer, UserName);
            WriteSecure(writer, UserPass);
            WriteSecure(writer, Pin);
            writer.Write(ForcePin);
            writer.Write(ImportType);
            WriteList(writer, ExcludedSSIDs);
            WriteList(writer, ExcludedIPs);
            writer.Write(Context);
            writer.Write(Version);
            WriteSecure(writer, TlsCryptKey);
            WriteSecure(writer, TlsAuthKey);
        }

        public void Deserialize(BinaryReader reader)
        {
            Id = reader.ReadString();
            Name = reader.ReadString();
            Config = reader.ReadString();
            RootCa = ReadSecure(reader);
            PublicKey = ReadSecure(reader);
            PrivateKey = ReadSecure(reader);
            IsSystemConnection = reader.ReadString();
            IsCloudControlled = reader.ReadString();
            IsDeactivated = reader.ReadString();
            IsFavorite = reader.ReadString();
            ConnectOnStartup = reader.ReadString();
            AutoReconnect = reader.ReadString();
            PreLogon = reader.ReadString();
            UserName = ReadSecure(reader);
            UserPass = ReadSecure(reader);
            Pin = ReadSecure(reader);
            ForcePin = reader.ReadString();
            ImportType = reader.ReadString();
            ExcludedSSIDs = ReadList(reader);
            ExcludedIPs = ReadList(reader);
            Context = reader.ReadString();
            Version = reader.ReadString();
            TlsCryptKey = ReadSecure(reader);
            TlsAuthKey = ReadSecure(reader);
        }

        /// <summary>
        /// A secret as its UTF-8 length and bytes; a null secret is written as length 0. The
        /// plain bytes are wiped after writing.
        /// </summary>
        private static void WriteSecure(BinaryWriter writer, SecureString? secureString)
        {
            byte[]? bytes = secureString == null ? [] : SecureStringConverter.SecureStringToUtf8Bytes(secureString);
            try
            {
                writer.Write(bytes.Length);
                writer.Write(bytes);
            }
            finally
            {
                DataWiper.ClearNullableByteArray(ref bytes);
            }
        }

        private static SecureString ReadSecure(BinaryReader reader)
        {
            byte[]? bytes = reader.ReadBytes(reader.ReadInt32());
            return SecureStringConverter.BytesToSecureString(ref bytes);
        }

        private static void WriteList(BinaryWriter writer, List<string> list)
        {
            writer.Write(list.Count);
            foreach (var item in list)
            {
                writer.Write(item);
            }
        }

        private static List<string> ReadList(BinaryReader reader)
        {
            var count = reader.ReadInt32();
            var list = new List<string>(count);
            for (var i = 0; i < count; i++)
            {
                list.Add(reader.ReadString());
            }
            return list;
        }

        /// <summary>
        /// Disposes the secrets; the DTO must not be used afterwards.
        /// </summary>
        public void Dispose()
        {
            RootCa?.Dispose();
            PublicKey?.Dispose();
            PrivateKey?.Dispose();
            UserName?.Dispose();
            UserPass?.Dispose();
            Pin?.Dispose();
            TlsCryptKey?.Dispose();
            TlsAuthKey?.Dispose();
        }
    }
}
