/*
 * Declares an Entity Framework Core data context for the portable database, with app settings,
 * system settings and connection tables, async save, migration and deletion, and explicit opening
 * and closing of its connection.
 */
namespace Solvelia.SSLVPN.Core.Portable.DbContexts;

public interface IPortableDbContext : IDisposable
{
    public Microsoft.EntityFrameworkCore.DbSet<Solvelia.SSLVPN.Core.Portable.DTOs.PortableSettingsDTO> AppSettings { get; set; }
    public Microsoft.EntityFrameworkCore.DbSet<Solvelia.SSLVPN.Core.Portable.DTOs.PortableSystemSettingsDTO> SystemSettings { get; set; }
    public Microsoft.EntityFrameworkCore.DbSet<Solvelia.SSLVPN.DTOs.ConnectionDTO> Connections { get; set; }

    public Task<int> SaveChangesAsync();
    public Task MigrateAsync();
    public Task DeleteDatabaseAsync();
    public Task OpenConnectionAsync();
    public Task CloseConnectionAsync();
}
