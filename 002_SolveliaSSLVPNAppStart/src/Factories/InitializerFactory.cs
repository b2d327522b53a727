/*
 * Picks the initializer for the startup type, using the same cases as the host builder choice, so
 * each initializer resolves services its host registered.
 */
using Microsoft.Extensions.Hosting;
using Solvelia.SSLVPN.AppStart.Initializers;
using Solvelia.SSLVPN.Core.ComandLine;


namespace Solvelia.SSLVPN.AppStart.Factories
{
    internal sealed class InitializerFactory
    {
        /// <summary>
        /// DefaultInitializer is the only one built without the CLI options.
        /// </summary>
        public static IInitializer CreateInitializer(IHost host, CliOptions options)
        {
            return options.Startup switch
            {
                StartupType.Enrollment => new EnrollmentInitializer(host, options),
                StartupType.Silent => new SilentInitializer(host, options),
                StartupType.Migration => new SilentMigrationInitializer(host, options),
                _ => new DefaultInitializer(host),
            };
        }
    }
}
