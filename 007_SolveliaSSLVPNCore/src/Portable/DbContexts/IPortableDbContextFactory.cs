/*
 * Creates portable data contexts, each disposable and owned by the caller.
 */
namespace Solvelia.SSLVPN.Core.Portable.DbContexts;

public interface IPortableDbContextFactory
{
    public IPortableDbContext CreateDbContext();
}
