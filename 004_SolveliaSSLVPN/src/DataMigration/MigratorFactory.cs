namespace Solvelia.SSLVPN.DataMigration
{
    public sealed class MigratorFactory
    {
        /// <summary>
        /// The migrator that brings OpenVPN connections saved before version 1.0 to 1.0.
        /// </summary>
        public static IMigrator<DTOs.ConnectionSafeDTO> CreateSslVpnConfigMigrator() => new SslVpnConfigMigrator();
    }
}
