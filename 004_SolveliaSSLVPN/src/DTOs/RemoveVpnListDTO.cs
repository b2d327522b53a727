namespace Solvelia.SSLVPN.DTOs
{
    /// <summary>
    /// The ids of the connections to remove; the manager answers with the ids it removed.
    /// </summary>
    public class RemoveVpnListDTO
    {
        public List<string> IdsToRemove { get; set; } = [];
    }
}
