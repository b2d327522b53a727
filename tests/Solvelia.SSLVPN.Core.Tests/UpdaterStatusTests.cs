using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Core.Factories;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.Enumerations.Update;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Logging.Loggers;

namespace Solvelia.SSLVPN.Core.Tests;

/// <summary>
/// The GUI core's services as the program registers them. The pipe handlers need WPF's dispatcher
/// and the service's Windows pipe, so unconnected placeholders stand in their place, as for the
/// log, which this path does not write. The GUI's main window joins UpdateAvailable to its store;
/// it needs WPF (PresentationCore) and is not built here.
/// </summary>
public class UpdaterStatusTests
{
    public class Unconnected : DispatchProxy
    {
        protected override object? Invoke(MethodInfo? method, object?[]? args) => null;
    }

    [Fact]
    public async Task AnUpdateAvailableFromTheServiceRaisesUpdateAvailable()
    {
        var services = new HostBuilder()
            .ConfigureCoreServices()
            .ConfigureServices(s => s.AddSingleton(DispatchProxy.Create<IAsyncPipeHandler, Unconnected>())
                .AddSingleton(DispatchProxy.Create<IProtectionPipeHandler, Unconnected>())
                .AddSingleton(DispatchProxy.Create<IClientLogger, Unconnected>()))
            .Build().Services;
        UpdaterStatusArgs? available = null;
        services.GetRequiredService<IAppFunctionsHandler>().UpdateAvailable += args => available = args;

        var received = ReceiveHandler.Handle<PipeCommand>(SendHandler.Handle(new PipeCommand(CommandTypes.CMD_UPDATER_STATUS_CHANGED,
            PayloadTypes.UPDATER_STATUS, new UpdaterStatusArgs { Status = UpgradeStatus.Avaliable, VersionToUpdate = "2.0.0" })))!;
        await services.GetRequiredService<ICommandMapper>().CreatePipeCommand(CommandTypes.CMD_UPDATER_STATUS_CHANGED)!.Execute(received);

        Assert.Equal((UpgradeStatus.Avaliable, "2.0.0"), (available?.Status, available?.VersionToUpdate));
    }
}
