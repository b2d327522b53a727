using Microsoft.EntityFrameworkCore;

namespace Solvelia.SSLVPN.Core.Portable.DbContexts
{
    /// <summary>
    /// Factory class for creating instances of IPortableDbContext.
    /// </summary>
    internal class PortableDbContextFactory : IPortableDbContextFactory
    {
        /// <summary>
        /// Built once and shared by every context this factory creates. The relative file name
        /// resolves against the process working directory.
        /// </summary>
        private readonly DbContextOptions _options; // Store the configuration options

        public PortableDbContextFactory()
        {
            _options = new DbContextOptionsBuilder()
                .UseSqlite("Data Source=LorbeVo.db")
                .Options;
        }

        /// <summary>
        /// Creates and returns an instance of IPortableDbContext.
        /// </summary>
        /// <returns>An instance of IPortableDbContext.</returns>
        public IPortableDbContext CreateDbContext()
        {
            // Each call returns a new context, which the caller must dispose.
            return new PortableDbContext(_options);
        }
    }
}
