using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using Solvelia.AutoUpdater.AppStart.Initializers;
using Solvelia.AutoUpdater.Core.Extensions;
using Solvelia.AutoUpdater.Core.Models;
using Solvelia.AutoUpdater.Core.Services;
using Solvelia.AutoUpdater.Core.Stores;
using Stubs.Update;

namespace Solvelia.AutoUpdater.AppStart.Tests;

/// <summary>
/// The silent mode's output after a finished run against stubs/UpdateServer. Printing it needs the
/// WPF dispatcher, so the JSON is taken from SilentInitializer's own TryCreateOutput. The installed
/// version is read from a real assembly at the client's exe path (Program Files is the current
/// directory on Linux); the installer checksum, a registry value, is put into the store.
/// </summary>
public sealed class SilentOutputTests : IDisposable
{
    private readonly string _previousDir = Directory.GetCurrentDirectory();
    private readonly string _tempDir = Directory.CreateTempSubdirectory().FullName;

    public void Dispose()
    {
        Directory.SetCurrentDirectory(_previousDir);
        Directory.Delete(_tempDir, true);
    }

    [Fact]
    public async Task AFinishedRunPrintsItsStatusAsJson()
    {
        Directory.SetCurrentDirectory(_tempDir);
        var installDir = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Solvelia VPN Client")).FullName;
        Directory.CreateDirectory(Path.Combine(installDir, "Updater"));
        File.Copy(typeof(UpdateServer).Assembly.Location, Path.Combine(installDir, "Solvelia VPN Client.exe"));
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(_tempDir, "server", "c1")).FullName, "VERSION"), "1.0.0");
        using var server = new UpdateServer(Path.Combine(_tempDir, "server"));

        using var host = new HostBuilder()
            .ConfigureStores()
            .ConfigureServices()
            .ConfigureServices(services => services.AddSingleton(new ConfigurationStore(server.Url, true)))
            .Build();
        host.Services.GetRequiredService<UpdaterStore>().SetInstalledAppContext(new InstalledAppContext("guid", "c1",
            host.Services.GetRequiredService<ConfigurationStore>().InstalledVersion, string.Empty));
        await host.Services.GetRequiredService<IUpdateService>().CheckForUpdatesAsync();

        var initializer = new SilentInitializer(host, new CliOptions { SilentMode = true });
        var output = (string)typeof(SilentInitializer).GetMethod("TryCreateOutput", BindingFlags.NonPublic | BindingFlags.Instance)!
            .Invoke(initializer, null)!;

        var json = JObject.Parse(output);
        Assert.Equal((int)UpdaterStatus.UpToDate, (int)json["UpdaterStatus"]!);
        Assert.Equal(string.Empty, (string?)json["UpdateVersion"]);
        Assert.Equal("Everythink is up-to-date.", (string?)json["LastMessage"]);
        Assert.Equal(0, (int)json["UpdateData"]!["FilesCount"]!);
        Assert.False(string.IsNullOrEmpty((string?)json["UtcDateTime"]));
    }
}
