/*
 * Adds a debug setup to a host builder: CreateDebugBuilder passes
 * ClientFactory.ConfigureDebugServices to ConfigureServices and returns the builder for chaining.
 */
using System.Runtime.Versioning;
using Microsoft.Extensions.Hosting;
using Solvelia.SSLVPN.EnrollmentBridge.Client.Factories;

namespace Solvelia.SSLVPN.EnrollmentBridge.Client.Extensions;

internal static class StartupExtension
{
    [SupportedOSPlatform("Windows")]
    public static IHostBuilder CreateDebugBuilder(this IHostBuilder hostBuilder)
    {
        return hostBuilder.ConfigureServices(ClientFactory.ConfigureDebugServices);
    }
}
