using System.Security.Cryptography;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Solvelia.AutoUpdater.Core.Extensions;
using Solvelia.AutoUpdater.Core.Models;
using Solvelia.AutoUpdater.Core.Services;
using Solvelia.AutoUpdater.Core.Stores;
using Stubs.Update;

namespace Solvelia.AutoUpdater.Core.Tests;

/// <summary>
/// Runs the update check against stubs/UpdateServer. The updater's folders lie under Program Files,
/// which on Linux resolves to the current directory, so each test works in its own temp folder.
/// The installed version is read from a real assembly at the client's exe path; the installer
/// checksum, read from the registry on Windows, is put into the store as RegistryProvider does.
/// </summary>
public sealed class UpdateServiceTests : IDisposable
{
    private const string Checksum = "0123abcd";
    private static readonly string[] ListedFiles = ["VERSION", "DOWNLOAD_DONE", "solvelia-vpn-client.exe"];

    private readonly string _previousDir = Directory.GetCurrentDirectory();
    private readonly string _tempDir = Directory.CreateTempSubdirectory().FullName;
    private readonly string _serverDir;
    private readonly string _workingDir;

    public UpdateServiceTests()
    {
        Directory.SetCurrentDirectory(_tempDir);
        _serverDir = Directory.CreateDirectory(Path.Combine(_tempDir, "server", Checksum)).FullName;
        var installDir = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Solvelia VPN Client")).FullName;
        _workingDir = Directory.CreateDirectory(Path.Combine(installDir, "Updater")).FullName;
        // The stub's assembly carries file version 1.0.0.0.
        File.Copy(typeof(UpdateServer).Assembly.Location, Path.Combine(installDir, "Solvelia VPN Client.exe"));
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(_previousDir);
        Directory.Delete(_tempDir, true);
    }

    private void Publish(string version, bool withList = true, string? changedInstaller = null)
    {
        File.WriteAllText(Path.Combine(_serverDir, "VERSION"), version);
        File.WriteAllText(Path.Combine(_serverDir, "DOWNLOAD_DONE"), "");
        File.WriteAllText(Path.Combine(_serverDir, "solvelia-vpn-client.exe"), "installer");
        if (withList)
        {
            File.WriteAllLines(Path.Combine(_serverDir, "sha1sums.txt"), ListedFiles.Select(name =>
                $"{Convert.ToHexStringLower(SHA1.HashData(File.ReadAllBytes(Path.Combine(_serverDir, name))))}  {name}"));
        }
        if (changedInstaller != null)
        {
            File.WriteAllText(Path.Combine(_serverDir, "solvelia-vpn-client.exe"), changedInstaller);
        }
    }

    private static (IUpdateService Service, Task<string> Outcome, Func<int> Errors) CreateUpdater(UpdateServer server)
    {
        var host = new HostBuilder()
            .ConfigureStores()
            .ConfigureServices()
            .ConfigureServices(services => services.AddSingleton(new ConfigurationStore(server.Url, true)))
            .Build();

        var configuration = host.Services.GetRequiredService<ConfigurationStore>();
        host.Services.GetRequiredService<UpdaterStore>().SetInstalledAppContext(
            new InstalledAppContext(Guid.NewGuid().ToString(), Checksum, configuration.InstalledVersion, string.Empty));

        var service = host.Services.GetRequiredService<IUpdateService>();
        var outcome = new TaskCompletionSource<string>();
        var errors = 0;
        service.UpdateAvaliableEvent += () => outcome.TrySetResult("available");
        service.UpdateSuccessEvent += () => outcome.TrySetResult("success");
        service.UpdateErrorEvent += () => { Interlocked.Increment(ref errors); outcome.TrySetResult("error"); };
        return (service, outcome.Task.WaitAsync(TimeSpan.FromSeconds(30)), () => errors);
    }

    [Fact]
    public async Task AnEqualVersionIsUpToDate()
    {
        Publish("1.0.0");
        using var server = new UpdateServer(Path.Combine(_tempDir, "server"));
        var (service, outcome, _) = CreateUpdater(server);

        await service.CheckForUpdatesAsync();

        Assert.Equal("success", await outcome);
        Assert.Equal(UpdaterStatus.UpToDate, service.CurrentUpdaterStatus);
        Assert.False(File.Exists(Path.Combine(_workingDir, "solvelia-vpn-client.exe")));
    }

    [Fact]
    public async Task ANewerVersionIsDownloadedAndValidated()
    {
        Publish("1.0.1");
        using var server = new UpdateServer(Path.Combine(_tempDir, "server"));
        var (service, outcome, _) = CreateUpdater(server);

        await service.CheckForUpdatesAsync();

        Assert.Equal("available", await outcome);
        Assert.Equal(UpdaterStatus.UpdateAvaliable, service.CurrentUpdaterStatus);
        Assert.Equal("1.0.1", service.UpdateVersion);
        foreach (var name in ListedFiles)
        {
            Assert.Equal(File.ReadAllBytes(Path.Combine(_serverDir, name)), File.ReadAllBytes(Path.Combine(_workingDir, name)));
        }
    }

    [Fact]
    public async Task AFileThatDoesNotMatchItsChecksumIsRejected()
    {
        Publish("1.0.1", changedInstaller: "changed installer");
        using var server = new UpdateServer(Path.Combine(_tempDir, "server"));
        var (service, outcome, _) = CreateUpdater(server);

        await service.CheckForUpdatesAsync();

        Assert.Equal("error", await outcome);
        Assert.Equal(UpdaterStatus.Error, service.CurrentUpdaterStatus);
        Assert.Equal("Downloaded file does not match required checksum.", service.LastMessage);
    }

    [Fact]
    public async Task AMissingChecksumListEndsTheRunWithOneError()
    {
        Publish("1.0.1", withList: false);
        using var server = new UpdateServer(Path.Combine(_tempDir, "server"));
        var (service, outcome, errors) = CreateUpdater(server);

        await service.CheckForUpdatesAsync();

        Assert.Equal("error", await outcome);
        await Task.Delay(500);
        Assert.Equal(1, errors());
        Assert.Contains("sha1sums.txt", service.LastMessage);
    }
}
