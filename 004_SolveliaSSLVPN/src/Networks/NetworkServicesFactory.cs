/*
 * Builds the Windows network services: the monitor takes its logger factory from the given service
 * provider, and the diagnosis handler needs no dependencies.
 */
using System.Runtime.Versioning;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Solvelia.SSLVPN.Networks;

[SupportedOSPlatform("Windows")]
public sealed class NetworkServicesFactory
{
    public static INetworkMonitor CreateNetworkMonitor(IServiceProvider serviceProvider)
    {
        return new NetworkMonitor(serviceProvider.GetRequiredService<ILoggerFactory>());
    }

    public static IDiagnosisHandler CreateDiagnosisHandler()
    {
        return new DiagnosisHandler();
    }
}
