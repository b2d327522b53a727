/*
 * Gives EF Core design-time tools, such as migrations, a PortableDbContext on the same SQLite file
 * that the runtime factory uses.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace Solvelia.SSLVPN.Core.Portable.DbContexts
{
    internal class DesignTimePortableDbContextFactory : IDesignTimeDbContextFactory<PortableDbContext>
    {
        public PortableDbContext CreateDbContext(string[] args)
        {
            var optionsBuilder = new DbContextOptionsBuilder<PortableDbContext>();
            // The relative path is resolved against the tool's working directory.
            optionsBuilder.UseSqlite("Data Source=LorbeVo.db");

            return new PortableDbContext(optionsBuilder.Options);
        }
    }
}
