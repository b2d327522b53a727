using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Logging.DbContexts;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Enumerations;
using Solvelia.SSLVPN.Logging.Filters;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Logging.Services;
using Solvelia.SSLVPN.Logging.Stores;

namespace Solvelia.SSLVPN.Logging.Tests;

public class LoggingTests
{
    [Fact]
    public async Task ServiceLoggerStoresEntriesThroughTheWriteQueue()
    {
        using var host = new LogHost(client: false);
        var logger = host.Get<IServiceLogger>();
        var added = new List<LogDTO>();
        logger.LogDataAdded += added.Add;

        await logger.LogWarning("disk low");
        await logger.LogConnectionError("tunnel down", "conn-1");
        await host.WaitForCountAsync(2);

        var service = Assert.Single(await logger.ReadLogByTag("Service"));
        Assert.Equal((LogSeverity.Warning, "disk low"), (service.Severity, service.Message));
        var connection = Assert.Single(await logger.ReadLogByTag("Connection"));
        Assert.Equal((LogSeverity.Error, "conn-1"), (connection.Severity, connection.Arguments));
        Assert.Equal(2, added.Count);
    }

    [Fact]
    public async Task DeletesRemoveOnlyTheirEntries()
    {
        using var host = new LogHost(client: false);
        var logger = host.Get<IServiceLogger>();
        await logger.LogInfo("service");
        await logger.LogConnectionInfo("first", "conn-1");
        await logger.LogConnectionInfo("second", "conn-2");
        await host.WaitForCountAsync(3);

        await logger.DeleteLogByTag(LogTag.Service);
        Assert.Equal(["first", "second"], (await logger.ReadAllLogDataAsync()).Select(l => l.Message));

        await logger.DeleteLogByConnection("conn-1");
        Assert.Equal("second", Assert.Single(await logger.ReadAllLogDataAsync()).Message);
    }

    [Fact]
    public async Task CloudFilterReturnsMatchingEntriesNewestFirst()
    {
        using var host = new LogHost(client: false);
        var logger = host.Get<IServiceLogger>();
        var now = DateTime.Now;
        (int Minutes, LogTag Tag, string Message)[] entries =
        [
            (-180, LogTag.Service, "vpn a"), (-150, LogTag.Service, "vpn b"), (-120, LogTag.Service, "vpn c"),
            (-100, LogTag.Client, "vpn client"), (-90, LogTag.Service, "disk"), (-30, LogTag.Service, "vpn new"),
        ];
        foreach (var e in entries)
            await logger.LogAsync(new LogDTO(now.AddMinutes(e.Minutes), LogSeverity.Info, e.Tag, e.Message, ""));
        await host.WaitForCountAsync(entries.Length);

        var before = new DateTimeOffset(now.AddMinutes(-60)).ToUnixTimeSeconds();
        var json = "{\"filter\":[{\"type\":\"source\",\"value\":\"service\"},"
            + $"{{\"type\":\"period\",\"operator\":\"lt\",\"value\":{before}}},"
            + "{\"type\":\"fulltext\",\"operator\":\"ct\",\"value\":\"VPN\"},{\"type\":\"size\",\"value\":2}]}";
        using var filterService = FilterServiceFactory.Create(JsonConvert.DeserializeObject<FilterList>(json)!);
        filterService.Initialize();

        var result = filterService.Filter(await logger.SelectLastRowsWithLimitAsync(10000)).ToList();

        Assert.Equal(LogTag.Service, filterService.FilterSource);
        Assert.Equal(["vpn c", "vpn b"], result.Select(r => r.Data));
        Assert.All(result, r => Assert.Equal(("Service", "Info"), (r.Source, r.Severity)));
        Assert.Equal(new DateTimeOffset(now.AddMinutes(-120)).ToUnixTimeSeconds(), result[0].IsoDate);
    }

    [Fact]
    public async Task EmptyDatabaseCountsZero()
    {
        using var host = new LogHost(client: false);

        Assert.Equal(0, await host.Get<IServiceLogger>().GetLogEntryCountAsync());
    }

    [Fact]
    public async Task DatabaseWithoutMigrationHistoryIsRecreated()
    {
        using var host = new LogHost(client: false, migrate: false);
        using (var context = host.Get<ILoggingDbContextFactory>().CreateDbContext())
        {
            await ((LoggingDbContext)context).Database.EnsureCreatedAsync();
            context.Logs.Add(new LogDTO(LogSeverity.Info, LogTag.Service, "old"));
            await context.SaveChangesAsync();
        }

        await host.Get<IDbDataService>().CreateDatabaseAsync();

        Assert.Equal(0, await host.Get<IDbDataService>().CountAsync());
    }

    [Fact]
    public async Task ClientLoggerStoresClientEntriesAndShowsThem()
    {
        using var host = new LogHost(client: true);
        var logger = host.Get<IClientLogger>();

        await logger.LogError("pipe broken");
        await host.WaitForCountAsync(1);

        var stored = Assert.Single(await logger.ReadAllLogDataAsync());
        Assert.Equal((LogTag.Client, LogSeverity.Error), (stored.Tag, stored.Severity));
        Assert.Equal("pipe broken", Assert.Single(host.Get<ILogsStore>().LogCollection).Message);
    }

    [Fact]
    public async Task EntryFromTheServiceDatabaseGetsANewClientId()
    {
        using var host = new LogHost(client: true);
        var logger = host.Get<IClientLogger>();
        await logger.LogInfo("client entry");
        await host.WaitForCountAsync(1);

        await logger.LogAsync(new LogDTO(LogSeverity.Info, LogTag.Service, "service entry") { Id = 1 });
        await host.WaitForCountAsync(2);

        Assert.Equal(["client entry", "service entry"], (await logger.ReadAllLogDataAsync()).Select(l => l.Message));
    }

    [Fact]
    public async Task LogsStoreShowsTheNewestRowsOfTheSelectedTag()
    {
        var store = new LogsStore();
        var start = DateTime.Now;
        var logs = Enumerable.Range(0, 30).Select(i =>
            new LogDTO(start.AddSeconds(i), LogSeverity.Info, i % 3 == 0 ? LogTag.Service : LogTag.Connection, $"m{i}", ""));

        await store.UpdateList(logs);
        store.FilterCollection(LogTag.Connection, (int)LogMaxRowEnum.FIFTEEN);

        Assert.Equal(15, store.LogCollection.Count);
        Assert.All(store.LogCollection, l => Assert.Equal(LogTag.Connection, l.Tag));
        Assert.Equal("m29", store.LogCollection[^1].Message);
    }

    [Fact]
    public async Task LogsStoreShowsOnlyWarningsAndErrorsAtThatLevel()
    {
        var store = new LogsStore();
        var start = DateTime.Now;
        await store.UpdateList(Enum.GetValues<LogSeverity>().Select((severity, i) =>
            new LogDTO(start.AddSeconds(i), severity, LogTag.Connection, severity.ToString(), "")));

        store.FilterCollection(LogTag.All, (int)LogMaxRowEnum.FIFTY, LogPageLevelEnum.ErrorWarning);
        // Entries arriving later pass the same filter.
        await store.AddLogAsync(new LogDTO(start.AddSeconds(5), LogSeverity.Info, LogTag.Connection, "later info", ""));
        await store.AddLogAsync(new LogDTO(start.AddSeconds(6), LogSeverity.Error, LogTag.Connection, "later error", ""));

        Assert.Equal(["Warning", "Error", "later error"], store.LogCollection.Select(l => l.Message));
    }

    /// <summary>
    /// The registrations of 008's WorkerFactory.ConfigureLog (service) or 007's
    /// CoreFactory.ConfigureLog (client), on a temporary SQLite file.
    /// </summary>
    private sealed class LogHost : IDisposable
    {
        private readonly string _path = Path.Combine(Path.GetTempPath(), $"logs-{Guid.NewGuid():N}.db");
        private readonly ServiceProvider _provider;

        public LogHost(bool client, bool migrate = true)
        {
            var services = new ServiceCollection().AddLogging();
            services.AddTransient<ILoggingDbContextFactory>(_ => new TempDbContextFactory(_path));
            services.AddSingleton<IWriteQueueService, WriteQueueService>();
            if (client)
            {
                services.AddSingleton<IDbDataService>(DbDataServiceFactory.CreateClient);
                services.AddSingleton<IClientLogger>(ClientLoggerFactory.Create);
                services.AddSingleton<ILogsStore, LogsStore>();
            }
            else
            {
                services.AddSingleton<IDbDataService>(DbDataServiceFactory.Create);
                services.AddSingleton<IServiceLogger>(ServiceLoggerFactory.Create);
            }
            _provider = services.BuildServiceProvider();
            if (migrate)
                Get<IDbDataService>().CreateDatabaseAsync().GetAwaiter().GetResult();
        }

        public T Get<T>() where T : notnull => _provider.GetRequiredService<T>();

        /// <summary>
        /// Writes are queued, so they land a little after the Log* call returns.
        /// </summary>
        public async Task WaitForCountAsync(int count)
        {
            for (var i = 0; i < 100 && await Get<IDbDataService>().CountAsync() != count; i++)
                await Task.Delay(50);
        }

        public void Dispose()
        {
            _provider.Dispose();
            SqliteConnection.ClearAllPools();
            File.Delete(_path);
        }
    }

    private sealed class TempDbContextFactory(string path) : ILoggingDbContextFactory
    {
        public ILoggingDbContext CreateDbContext() =>
            new LoggingDbContext(new DbContextOptionsBuilder().UseSqlite($"Data Source={path}").Options);
    }
}
