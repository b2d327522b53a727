using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Exceptions;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Tests;

public class GuidedStepsAddServerItemCommandTests
{
    // Runs the command as the program's factory builds it; gives the error code and the list.
    private static (ErrorCode? Error, List<RemoteServer> Added) Add(ServerCollectionTypes type, string name)
    {
        var services = new ServiceCollection()
            .AddSingleton<ILoggerFactory>(NullLoggerFactory.Instance)
            .AddSingleton<GuidedStepsControlState>()
            .BuildServiceProvider();
        var state = services.GetRequiredService<GuidedStepsControlState>();
        state.ServerToAdd = new RemoteServer { Name = name, Port = "1194", Protocol = "udp" };
        Exception? error = null;

        GuidedCommandFactory.CreateAddServerItemCommand(services).Invoke(type, e => error = e).Execute(null);

        var created = state.ConnectionCreationObject;
        var added = type == ServerCollectionTypes.AllowedIps ? created.AllowedIps
            : type == ServerCollectionTypes.DnsServers ? created.DnsServers : created.RemoteServers;
        return (error is null ? null : ((GuidedStepException)error).Error, added.ToList());
    }

    [Theory]
    [InlineData((int)ServerCollectionTypes.RemoteServers, "vpn.example.com")]
    [InlineData((int)ServerCollectionTypes.AllowedIps, "10.0.0.0/8")]
    public void AddsAValidEntry(int type, string name)
    {
        var server = Assert.Single(Add((ServerCollectionTypes)type, name).Added);
        Assert.Equal((name, name, "1194", "udp"), (server.Name, server.IP, server.Port, server.Protocol));
    }

    [Theory]
    [InlineData((int)ServerCollectionTypes.RemoteServers, "vpn server", ErrorCode.GUIDED_INVALID_REMOTE_HOST_NAME)]
    [InlineData((int)ServerCollectionTypes.AllowedIps, "10.0.0.0", ErrorCode.GUIDED_INVALID_AIP_ENTRY)]
    [InlineData((int)ServerCollectionTypes.DnsServers, "dns server!", ErrorCode.GUIDED_INVALID_DNS_ENTRY)]
    public void RefusesAMalformedEntry(int type, string name, ErrorCode expected)
    {
        var (error, added) = Add((ServerCollectionTypes)type, name);

        Assert.Equal(expected, error);
        Assert.Empty(added);
    }

    [Fact]
    public void KeepsAnUnresolvableDnsEntryButWarns()
    {
        var (error, added) = Add(ServerCollectionTypes.DnsServers, "unresolvable.invalid");

        Assert.Equal(ErrorCode.GUIDED_WARNING_DNS_ENTRY, error);
        Assert.Single(added);
    }
}
