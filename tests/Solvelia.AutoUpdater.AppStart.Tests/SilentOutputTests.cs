using System.Reflection;
using System.Security.Cryptography;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Solvelia.AutoUpdater.AppStart.Initializers;
using Solvelia.AutoUpdater.Core.Extensions;
using Solvelia.AutoUpdater.Core.Models;
using Solvelia.AutoUpdater.Core.Services;
using Solvelia.AutoUpdater.Core.Stores;
using Solvelia.SSLVPN.Enumerations.Update;
using Solvelia.SSLVPN.Extensions;
using Stubs.Update;

namespace Solvelia.AutoUpdater.AppStart.Tests;

/// <summary>
/// The silent mode's output after a finished run against stubs/UpdateServer. Printing it needs the
/// WPF dispatcher, so the JSON is taken from SilentInitializer's own TryCreateOutput. The installed
/// version is read from a real assembly at the client's exe path (Program Files is the current
/// directory on Linux); the installer checksum, a registry value, is put into the store. The
/// service reads the output as 004's UpdateOutputDTO, from among the lines the updater's host logs.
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

    private static string WithHostLines(string json) =>
        "info: Microsoft.Hosting.Lifetime[0]\r\n      Application started. Press Ctrl+C to shut down.\r\n" +
        "info: Microsoft.Hosting.Lifetime[0]\r\n      Content root path: C:\\Program Files\\Solvelia VPN Client\r\n" +
        json + "\r\ninfo: Microsoft.Hosting.Lifetime[0]\r\n      Application is shutting down...\r\n";

    [Fact]
    public async Task AFinishedCheckPrintsTheJsonTheServiceReads()
    {
        Directory.SetCurrentDirectory(_tempDir);
        var installDir = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Solvelia VPN Client")).FullName;
        Directory.CreateDirectory(Path.Combine(installDir, "Updater"));
        File.Copy(typeof(UpdateServer).Assembly.Location, Path.Combine(installDir, "Solvelia VPN Client.exe"));
        var serverDir = Directory.CreateDirectory(Path.Combine(_tempDir, "server", "c1")).FullName;
        string[] files = ["VERSION", "DOWNLOAD_DONE", "solvelia-vpn-client.exe"];
        foreach (var file in files)
            File.WriteAllText(Path.Combine(serverDir, file), file == "VERSION" ? "2.0.0" : file);
        File.WriteAllLines(Path.Combine(serverDir, "sha1sums.txt"), files.Select(file =>
            $"{Convert.ToHexStringLower(SHA1.HashData(File.ReadAllBytes(Path.Combine(serverDir, file))))}  {file}"));
        using var server = new UpdateServer(Path.Combine(_tempDir, "server"));

        using var host = new HostBuilder()
            .ConfigureStores()
            .ConfigureServices()
            .ConfigureServices(services => services.AddSingleton(new ConfigurationStore(server.Url, true)))
            .Build();
        host.Services.GetRequiredService<UpdaterStore>().SetInstalledAppContext(new InstalledAppContext("guid", "c1",
            host.Services.GetRequiredService<ConfigurationStore>().InstalledVersion, string.Empty));
        var updateService = host.Services.GetRequiredService<IUpdateService>();
        var available = new TaskCompletionSource();
        updateService.UpdateAvaliableEvent += () => available.TrySetResult();
        await updateService.CheckForUpdatesAsync();
        await available.Task.WaitAsync(TimeSpan.FromSeconds(30));

        var initializer = new SilentInitializer(host, new CliOptions { SilentMode = true });
        var output = (string)typeof(SilentInitializer).GetMethod("TryCreateOutput", BindingFlags.NonPublic | BindingFlags.Instance)!
            .Invoke(initializer, null)!;

        var result = WithHostLines(output).ConvertToUpdateOutputDTO()!;
        Assert.Equal(UpgradeStatus.Avaliable, result.Status);
        Assert.Equal("2.0.0", result.Version);
    }

    [Theory]
    [InlineData(UpdaterStatus.Success, UpgradeStatus.Updated)]
    [InlineData(UpdaterStatus.UpToDate, UpgradeStatus.UpToDate)]
    public void TheServiceReadsTheUpdaterStatusByMeaning(UpdaterStatus updaterStatus, UpgradeStatus status)
    {
        var output = JsonConvert.SerializeObject(new ProcessOutputObject(null, updaterStatus, "2.0.0", string.Empty));

        Assert.Equal(status, WithHostLines(output).ConvertToUpdateOutputDTO()!.Status);
    }
}
