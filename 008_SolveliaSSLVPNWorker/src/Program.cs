/*
 * Builds and runs the app as a Windows service. Logging is reset to console, debug output and the
 * Windows event log under the service's name. The host builder then passes through the factories,
 * which add logging and monitoring, the worker services, both command mappers and the hosted
 * service, and Main blocks in Run until the host stops.
 */
using Solvelia.SSLVPN.Worker.Factories;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.EventLog;

namespace Solvelia.SSLVPN.Worker;

[System.Runtime.Versioning.SupportedOSPlatform("Windows")]
internal class Program
{
    public static void Main(string[] args)
    {
        CreateHostBuilder(args)
            .Build()
            .Run();
    }

    private static IHostBuilder CreateHostBuilder(string[] args)
    {
        var hostBuilder = Host.CreateDefaultBuilder(args)
            .ConfigureLogging(options =>
            {
                options.ClearProviders();
                options.AddConsole();
                options.AddDebug();
                // Error becomes the default minimum for the providers added here, so Information
                // and Warning entries are dropped unless configured filter rules say otherwise.
                options.SetMinimumLevel(LogLevel.Error);
                options.AddEventLog(settings => { settings.SourceName = "Solvelia VPN Client Service"; });
            })
            .UseWindowsService(options => { options.ServiceName = "Solvelia VPN Client Service"; });

        return WorkerFactory.ConfigureMonitoring(WorkerFactory.ConfigureLog(hostBuilder))
            .ConfigureServices(WorkerFactory.CreateWorkerServices)
            .ConfigureServices(CommandMapperFactory.CreateCommandMapper)
            .ConfigureServices(CloudCommandMapperFactory.CreateCloudCommandMapper)
            .ConfigureServices(WorkerFactory.CreateHostedService);
    }
}
