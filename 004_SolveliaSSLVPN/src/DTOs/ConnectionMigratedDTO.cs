namespace Solvelia.SSLVPN.DTOs
{
    /// <summary>
    /// A connection imported from an old client's config, recorded so it is not offered again.
    /// </summary>
    public class ConnectionMigratedDTO
    {
        public string ConnectionName { get; set; } = string.Empty;
        public string ImportPath { get; set; } = string.Empty;
    }
}
