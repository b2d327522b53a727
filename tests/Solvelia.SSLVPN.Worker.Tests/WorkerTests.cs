using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.JsonWebTokens;
using Solvelia.SSLVPN.Cloud.DTOs.Enrollment;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.ApplyConnection;
using Solvelia.SSLVPN.Cloud.Enumerations;
using Solvelia.SSLVPN.Cloud.Extensions;
using Solvelia.SSLVPN.Cloud.Services;
using Solvelia.SSLVPN.Cloud.ValueObjects;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DataTransfere.Enumerations;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Generators;
using Solvelia.SSLVPN.Logging.Enumerations;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Models.Responses;
using Solvelia.SSLVPN.Utilities;
using Solvelia.SSLVPN.Worker.BackgroundServices;
using Solvelia.SSLVPN.Worker.CloudCommands;
using Solvelia.SSLVPN.Worker.CloudCommands.Client;
using Solvelia.SSLVPN.Worker.CloudCommands.Connections;
using Solvelia.SSLVPN.Worker.CloudCommands.Information;
using Solvelia.SSLVPN.Worker.Commands;
using Solvelia.SSLVPN.Worker.Commands.Loading;
using Solvelia.SSLVPN.Worker.Factories;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Mappers;
using Solvelia.SSLVPN.Worker.Stores;
using Stubs.Cloud;
using System.IO.Pipes;
using System.Net;
using System.Net.Sockets;

namespace Solvelia.SSLVPN.Worker.Tests;

/// <summary>
/// Collects what the service writes to its event log, so a test can see why a message was refused.
/// </summary>
internal sealed class LogCapture : ILoggerProvider, ILogger
{
    public List<string> Messages { get; } = [];
    public ILogger CreateLogger(string categoryName) => this;
    public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
    public bool IsEnabled(LogLevel logLevel) => true;
    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        lock (Messages) Messages.Add(formatter(state, exception));
    }
    public void Dispose() { }
}

/// <summary>
/// The service's named pipe sets Windows ACLs when it is built, so the tests put this unconnected
/// pipe in its place; it is never started, and with no client every send is dropped.
/// </summary>
internal sealed class UnconnectedPipe : IAsyncServerPipe
{
    public string PipeName => "unconnected";
    public bool IsConnected => false;
    public NamedPipeServerStream PipeStream => throw new NotSupportedException();
    public event Action? ClientConnected { add { } remove { } }
    public event Action? ClientDisconnected { add { } remove { } }
    public event Action? StartFailed { add { } remove { } }
    public ValueTask InitializeAsync(Func<DataTranfereCommand, ValueTask> dataReceivedCallback, Func<bool>? clientValidationCallback) => throw new NotSupportedException();
    public ValueTask SendAsync(DataTranfereCommand dataTranfereCommand) => throw new NotSupportedException();
    public void Start() => throw new NotSupportedException();
    public void Stop() => throw new NotSupportedException();
}

/// <summary>
/// Stands in for the service's protection pipe: hands the handler's callback to the test and keeps
/// what the service answers.
/// </summary>
internal sealed class RecordingProtectionPipe : IProtectionServerPipe
{
    public Action<DataTranfereCommand>? Received;
    public List<DataTranfereCommand> Sent { get; } = [];
    public string PipeName => "recording";
    public bool IsConnected => true;
    public NamedPipeServerStream PipeStream => throw new NotSupportedException();
    public event Action? ClientConnected { add { } remove { } }
    public event Action? ClientDisconnected { add { } remove { } }
    public event Action? StartFailed { add { } remove { } }
    public void Initialize(Action<DataTranfereCommand> dataReceivedCallback, Func<bool>? clientValidationCallback) => Received = dataReceivedCallback;
    public void Send(DataTranfereCommand dataTranfereCommand) => Sent.Add(new() { DataTypes = dataTranfereCommand.DataTypes, Data = [.. dataTranfereCommand.Data!] });
    public void Start() { }
    public void Stop() { }
}

public class WorkerTests
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);

    /// <summary>
    /// The service's container as Program builds it, without the Windows service host.
    /// </summary>
    private static IServiceProvider BuildService(LogCapture logCapture, Action<IServiceCollection>? replace = null)
    {
        var hostBuilder = Host.CreateDefaultBuilder()
            .ConfigureLogging(options => { options.ClearProviders(); options.AddProvider(logCapture); });
        return WorkerFactory.ConfigureMonitoring(WorkerFactory.ConfigureLog(hostBuilder))
            .ConfigureServices(WorkerFactory.CreateWorkerServices)
            .ConfigureServices(CommandMapperFactory.CreateCommandMapper)
            .ConfigureServices(CloudCommandMapperFactory.CreateCloudCommandMapper)
            .ConfigureServices(WorkerFactory.CreateHostedService)
            .ConfigureServices(services => services.AddTransient<IAsyncServerPipe, UnconnectedPipe>())
            .ConfigureServices(services => replace?.Invoke(services))
            .Build().Services;
    }

    private static DataTranfereCommand JsonMessage(CommandTypes commandType, PayloadTypes payloadType, object data) =>
        new() { DataTypes = DataTypes.JsonData, Data = SendHandler.Handle(new PipeCommand(commandType, payloadType, data)) };

    [Fact]
    public void CloudCommandMap_CreatesRegisteredCommandPerJobKey_AndRejectsUnknownKey()
    {
        var mapper = BuildService(new LogCapture()).GetRequiredService<ICloudCommandMapper>();

        Assert.IsType<SystemInfoCommand>(mapper.CreateCommand(JobType.action, JobModuleType.system, JobCommandType.info));
        Assert.IsType<ConnectionGetCommand>(mapper.CreateCommand(JobType.action, JobModuleType.connections, JobCommandType.get));
        Assert.IsType<DiagnoseCommand>(mapper.CreateCommand(JobType.action, JobModuleType.connections, JobCommandType.diagnose));
        Assert.IsType<ConnectionStopCommand>(mapper.CreateCommand(JobType.action, JobModuleType.connections, JobCommandType.stop));
        Assert.IsType<ConnectionStartCommand>(mapper.CreateCommand(JobType.action, JobModuleType.connections, JobCommandType.start));
        Assert.IsType<ConnectionRemoveCommand>(mapper.CreateCommand(JobType.action, JobModuleType.connections, JobCommandType.remove));
        Assert.IsType<ConnectionResetPinCommand>(mapper.CreateCommand(JobType.action, JobModuleType.connections, JobCommandType.resetpin));
        Assert.IsType<ClientActionCommand>(mapper.CreateCommand(JobType.action, JobModuleType.client, JobCommandType.action));
        Assert.IsType<LogsCommand>(mapper.CreateCommand(JobType.action, JobModuleType.client, JobCommandType.logs));
        Assert.IsType<ClientUnenrollCommand>(mapper.CreateCommand(JobType.action, JobModuleType.client, JobCommandType.unenroll));
        Assert.IsType<ApplyProfileCommand>(mapper.CreateCommand(JobType.model, JobModuleType.applyprofile, JobCommandType.set));
        Assert.IsType<ApplyVpnCommand>(mapper.CreateCommand(JobType.model, JobModuleType.applyvpn, JobCommandType.set));

        Assert.Throws<InvalidOperationException>(() => mapper.CreateCommand(JobType.vpn, JobModuleType.settings, JobCommandType.edit));
    }

    [Fact]
    public async Task ServiceCommandMap_RoutesMessageToItsCommand()
    {
        var services = BuildService(new LogCapture());
        var asyncPipeHandler = services.GetRequiredService<AsyncPipeHandler>();

        await asyncPipeHandler.DataReceivedCallback(JsonMessage(CommandTypes.CMD_CLIENT_RESPONSE, PayloadTypes.CLIENT_RESPONSE,
            new ClientResponse(CommandTypes.CMD_APPLY_PROFILE, true, Enumerations.ErrorCode.INTERNAL_ERROR)));

        var clientResponse = services.GetRequiredService<CloudStore>().ClientResponse;
        Assert.Equal(CommandTypes.CMD_APPLY_PROFILE, clientResponse.Command);
        Assert.True(clientResponse.IsError);
    }

    [Fact]
    public async Task ServiceCommandMap_RefusesElevatedCommandForNonElevatedClient()
    {
        var logCapture = new LogCapture();
        var asyncPipeHandler = BuildService(logCapture).GetRequiredService<AsyncPipeHandler>();

        Assert.False(asyncPipeHandler.ClientIsElevated);
        await asyncPipeHandler.DataReceivedCallback(JsonMessage(CommandTypes.CMD_SET_SYSTEM_SETTINGS, PayloadTypes.SETTINGS_SYSTEM, new SystemSettingsDTO()));

        Assert.Contains(logCapture.Messages, message => message.Contains($"Insuffient rights for command: {CommandTypes.CMD_SET_SYSTEM_SETTINGS}"));
    }

    [Fact]
    public void ProtectionPipe_AnswersEachRequestOfTheGui()
    {
        var mapper = BuildService(new LogCapture()).GetRequiredService<ICommandMapper>();
        Assert.IsType<LoadProfileCommand>(mapper.CreateLoadCommand(CommandTypes.CMD_LOAD_PROFILE));

        var pipe = new RecordingProtectionPipe();
        var services = BuildService(new LogCapture(), collection => collection.AddTransient<IProtectionServerPipe>(_ => pipe));
        services.GetRequiredService<ProtectionPipeHandler>().StartPipe();
        (CommandTypes Command, PayloadTypes Payload, object Data)[] requests =
        [
            (CommandTypes.CMD_UNPROTECT_APP_SETTINGS, PayloadTypes.SETTINGS_APP, new AppSettingsDTO()),
            (CommandTypes.CMD_PROTECT_APP_SETTINGS, PayloadTypes.SETTINGS_APP, new AppSettingsDTO()),
            (CommandTypes.CMD_UNPROTECT_CONNECTION, PayloadTypes.CONNECTION_DTO, new ConnectionDTO { Id = "c1" }),
            (CommandTypes.CMD_PROTECT_CONNECTION, PayloadTypes.CONNECTION_DTO, new ConnectionDTO { Id = "c1" }),
        ];
        foreach (var request in requests)
        {
            pipe.Received!(JsonMessage(request.Command, request.Payload, request.Data));
        }

        // The GUI waits for every answer with a blocking read; each comes back under its request's command.
        Assert.Equal(requests.Select(request => request.Command), pipe.Sent.Select(answer => ReceiveHandler.Handle<PipeCommand>(answer.Data!)!.Command));
    }

    [Fact]
    public async Task CloudConnector_ReconnectsWithNewAccessToken_WhenRefreshedRightAfterConnecting()
    {
        await using var server = CloudServer.Start();
        var services = BuildService(new LogCapture());
        var cloudStore = services.GetRequiredService<CloudStore>();
        var system = services.GetRequiredService<ServiceStore>().SystemInformation;
        (system.CurrentVersion, system.Identity.OsArchitecture, system.MachineId) = ("1.2.3", "x64", "machine-1");

        // Enrolled and refreshed as CloudHandler does it, without its registry writes.
        long exp = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600;
        var profile = new EnrollmentProfile { EnrollmentUrl = server.EnrollmentUrl, RefreshUrl = server.RefreshUrl, WebsocketServerUrl = server.WebsocketUrl,
            EnrollmentToken = new JsonWebTokenHandler().CreateToken($$"""{"sub":"tenant-1","sp.license_name":"Business","exp":{{exp}}}""") };
        using var tokenService = TokenServiceFactory.CreateTokenService();
        var enrollment = await tokenService.GetTokenDataAsync<EnrollmentDTO, EnrollmentProfile>(profile, p => p.EnrollmentUrl, p => p.GetEnrollmentToken().GetRequiredPostContent());
        cloudStore.InitializeCloudContext(profile, enrollment.ConvertToRefreshToken(profile.RefreshUrl), enrollment.ConvertToAccessToken());
        cloudStore.Context.Initialize();
        Assert.True(Guid.TryParse(cloudStore.Context.USPInformations.DeviceID, out _));

        var connector = services.CreateScope().ServiceProvider.GetRequiredService<CloudConnectorService>();
        // StartAsync returns only when the connection's read loop ends.
        _ = connector.StartAsync(CancellationToken.None);
        Assert.True(SpinWait.SpinUntil(() => connector.WsIsConnected, Timeout));

        // The reconnect was refused at times, so the refresh is repeated right after each connect.
        for (int connects = 2; connects <= 4; connects++)
        {
            var refreshed = await tokenService.GetTokenDataAsync<EnrollmentDTO, RefreshToken>(cloudStore.Context.RefreshToken!, t => t.RefreshUrl, t => t.GetRequiredPostContent());
            await cloudStore.SetTokens(refreshed.ConvertToRefreshToken(profile.RefreshUrl), refreshed.ConvertToAccessToken());

            Assert.True(SpinWait.SpinUntil(() => server.WsConnects.Count == connects && connector.WsIsConnected, Timeout));
            Assert.Equal("Bearer " + cloudStore.Context.AccessToken!.RawToken, server.WsConnects.Last()["Authorization"]);
        }

        await connector.StopAsync(CancellationToken.None);
    }

    [Fact]
    public async Task CloudConnector_ReplacesAClientThatIsStillConnecting_WhenTokensAreApplied()
    {
        // Reads the upgrade request and never answers, so the websocket handshake stays pending.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var services = BuildService(new LogCapture());
        var cloudStore = services.GetRequiredService<CloudStore>();
        var system = services.GetRequiredService<ServiceStore>().SystemInformation;
        (system.CurrentVersion, system.Identity.OsArchitecture, system.MachineId) = ("1.2.3", "x64", "machine-1");
        cloudStore.InitializeCloudContext(new EnrollmentProfile { WebsocketServerUrl = $"ws://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/ws" }, null, null);
        var connector = services.CreateScope().ServiceProvider.GetRequiredService<CloudConnectorService>();
        _ = connector.StartAsync(CancellationToken.None);
        using var first = await listener.AcceptTcpClientAsync().WaitAsync(Timeout);
        Assert.True(await first.GetStream().ReadAsync(new byte[1]).AsTask().WaitAsync(Timeout) > 0);

        await cloudStore.SetTokens(new RefreshToken(), new AccessToken());

        using var second = await listener.AcceptTcpClientAsync().WaitAsync(Timeout);
        // The replaced client has closed its socket, so the rest of its request reads to the end.
        await first.GetStream().CopyToAsync(Stream.Null).WaitAsync(Timeout);
        await connector.StopAsync(CancellationToken.None);
        listener.Stop();
    }

    private static WireGuardDTO WireGuardJob(string name) => new()
    {
        Id = "wg-1",
        Name = name,
        Interface = new WireGuardInterfaceDTO { Addresses = ["10.8.0.2/32"], DnsServer = ["10.8.0.1"], Mtu = "1420" },
        Options = new WireGuardOptionsDTO { IsMonitoring = true, ConnectOnClientStartup = true },
        Peers = [new WireGuardPeersDTO { PublicKey = "cGVlcg==", Endpoint = "127.0.0.1:51820", AllowedIPs = ["10.8.0.0/24"], PersistentKeepalive = 25 }]
    };

    [Fact]
    public async Task ApplyVpn_BuildsCloudSystemConnection_AndUnchangedJobKeepsItsChecksum()
    {
        var connection = (await ApplyVpnMapper.MapAsync(WireGuardJob("office"), SecureStringConverter.ConvertToSecureString("key"))).ToConnection();

        Assert.Equal("wg-1", connection.Id);
        Assert.True(connection.IsSystemConnection);
        Assert.True(connection.IsCloudControlled);
        Assert.True(connection.PreLogon);
        var config = Assert.IsType<WireguardConfig>(connection.Config);
        Assert.Equal("127.0.0.1", Assert.Single(config.RemoteServers).IP);

        // The manager skips a job whose checksum equals the stored one.
        Assert.Equal(HashGenerator.GenerateObjectSHA256Sum(WireGuardJob("office")), HashGenerator.GenerateObjectSHA256Sum(WireGuardJob("office")));
        Assert.NotEqual(HashGenerator.GenerateObjectSHA256Sum(WireGuardJob("office")), HashGenerator.GenerateObjectSHA256Sum(WireGuardJob("home")));
    }

    [Theory]
    [InlineData(2, LogSeverity.Info)]
    [InlineData(3, LogSeverity.Warning)]
    [InlineData(4, LogSeverity.Error)]
    public void LogMapper_MapsConnectorLevelsToSeverities(int connectorLevel, LogSeverity severity)
    {
        var logDTO = LogMapper.Map(new LoggingArgs(connectorLevel, "tunnel up", true, new Connection { Id = "c1" }));

        Assert.Equal(severity, logDTO.Severity);
        Assert.Equal(LogTag.Client, logDTO.Tag);
        Assert.Equal("c1", logDTO.Arguments);
    }
}
