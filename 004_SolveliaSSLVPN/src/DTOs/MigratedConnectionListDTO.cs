namespace Solvelia.SSLVPN.DTOs
{
    /// <summary>
    /// The import paths of the configs already migrated.
    /// </summary>
    public class MigratedConnectionListDTO
    {
        public List<string> MigratedConnectionList { get; set; } = [];
    }
}
