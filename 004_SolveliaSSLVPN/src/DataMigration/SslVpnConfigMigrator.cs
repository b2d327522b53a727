using Newtonsoft.Json;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Extensions;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.DataMigration
{
    /// <summary>
    /// Migrates OpenVPN connections saved before version 1.0: credentials that the config read from
    /// an auth-user-pass file (user name on the first line, password on the second) move into the
    /// connection, and the config asks for them with the bare auth-user-pass option.
    /// </summary>
    internal class SslVpnConfigMigrator : IMigrator<ConnectionSafeDTO>
    {
        private static readonly Version CurrentVersion = new(1, 0);

        public bool IsMigrationNeeded(ConnectionSafeDTO obj)
        {
            if (obj.ImportType.ParseType() != ImportTypeEnum.Ovpn)
            {
                return false;
            }

            return !Version.TryParse(obj.Version, out var version) || version < CurrentVersion;
        }

        /// <summary>
        /// Returns the migrated connection after <paramref name="migrationFunc"/> stored it, or null
        /// when the config or its credentials file cannot be read.
        /// </summary>
        public async Task<ConnectionSafeDTO> TryMigrateAsync(ConnectionSafeDTO connectionSafeDTO, Func<ConnectionSafeDTO, Task> migrationFunc)
        {
            try
            {
                if (connectionSafeDTO.Config.GetConnectionConfig(connectionSafeDTO.ImportType) is not OVPNConfig config)
                {
                    return null!;
                }

                if (!string.IsNullOrEmpty(config.AuthUserPass) && config.AuthUserPass != "auth-user-pass")
                {
                    var lines = await File.ReadAllLinesAsync(config.AuthUserPass);
                    var userName = lines[0];
                    var userPass = lines[1];
                    connectionSafeDTO.UserName = userName.ConvertToSecureString();
                    connectionSafeDTO.UserPass = userPass.ConvertToSecureString();
                    config.AuthUserPass = "auth-user-pass";
                    connectionSafeDTO.Config = JsonConvert.SerializeObject(config);
                }

                connectionSafeDTO.Version = CurrentVersion.ToString();
                await migrationFunc(connectionSafeDTO);
                return connectionSafeDTO;
            }
            catch (Exception)
            {
                return null!;
            }
        }
    }
}
