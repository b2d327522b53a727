using Solvelia.SSLVPN.DTOs;

namespace Solvelia.SSLVPN.Core.Portable.Data
{
    /// <summary>
    /// The connections of the portable edition in its database.
    /// </summary>
    public interface IDbConnectionsService
    {
        Task<IEnumerable<ConnectionDTO>> GetConnectionsAsync();
        Task<bool> AddConnectionAsync(ConnectionDTO connectionDTO);
        Task<bool> DeleteConnectionAsync(string connectionId);
        Task<bool> UpdateConnectionAsync(ConnectionDTO connectionDTO);
    }
}
