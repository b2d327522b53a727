using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.Gui.Tests;

// The handler (the pipe to the service) and the file reader only record their calls.
public class GuidedStepsSubmitCommandTests
{
    [Fact]
    public async Task WireGuardSubmitGeneratesThePrivateKeyInAutogenerateMode()
    {
        var store = new ConnectionStore();
        var services = new ServiceCollection()
            .AddSingleton<IConnectionStore>(store)
            .AddSingleton(DispatchProxy.Create<IConnectionHandler, SaveConnectionNameCommandTests.Calls>())
            .AddSingleton(DispatchProxy.Create<IImportData, SaveConnectionNameCommandTests.Calls>())
            .AddSingleton<GuidedStepsControlState>()
            .BuildServiceProvider();
        var created = services.GetRequiredService<GuidedStepsControlState>().ConnectionCreationObject;
        created.ImportType = ImportTypeEnum.Wireguard;
        created.ConnectionName = "office";
        created.InitializeWgConfig();
        created.EndpointServers.Add(new RemoteServer { Name = "vpn.example.com", Port = "51820" });
        Exception? error = null;

        // The key step in autogenerate mode (its default) leaves the private key empty.
        GuidedCommandFactory.CreateWgSummarySubmitCommand(services).Invoke(null!, e => error = e).Execute(null);
        await Task.Delay(100);

        Assert.Null(error);
        var privateKey = store.Connections.Single().Connection.PrivateKey.ConvertToUnsecureString();
        Assert.Equal(32, Convert.FromBase64String(privateKey).Length);
    }
}
