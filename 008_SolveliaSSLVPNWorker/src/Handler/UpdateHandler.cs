using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DTOs.Update;
using Solvelia.SSLVPN.Enumerations.Update;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Extensions;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Worker.Stores;
using System.Diagnostics;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Handler;

/// <summary>
/// Runs the auto-updater (Solvelia.AutoUpdater.AppStart.exe beside the client) silently: "/s" only
/// checks, "/s /u" also installs (the start's check too, with AutoUpdate on). The updater prints
/// its result as one JSON line among its host's log lines, which is kept in the service store and
/// reported to the client.
/// </summary>
[SupportedOSPlatform("Windows")]
internal class UpdateHandler : HandlerBase, IDisposable
{
    private readonly IServiceLogger _logger;
    private readonly IServiceRegistryProvider _serviceRegistryProvider;
    private readonly ServiceStore _serviceStore;
    private readonly AsyncPipeHandler _asyncPipeHandler;

    private Process? _updaterProcess;
    private bool _wasUpdated;

    private static string UpdaterPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Solvelia VPN Client", "Solvelia.AutoUpdater.AppStart.exe");

    public UpdateHandler(IServiceLogger logger, IServiceRegistryProvider serviceRegistryProvider,
        ServiceStore serviceStore, ConnectionStore connectionStore, AsyncPipeHandler asyncPipeHandler)
        : base(serviceStore, connectionStore)
    {
        _logger = logger;
        _serviceRegistryProvider = serviceRegistryProvider;
        _serviceStore = serviceStore;
        _asyncPipeHandler = asyncPipeHandler;
    }

    private async Task SendStatusAsync(UpgradeStatus status, string version, string message = "")
    {
        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_UPDATER_STATUS_CHANGED, PayloadTypes.UPDATER_STATUS, new UpdaterStatusArgs
        {
            Status = status,
            VersionToUpdate = version,
            Message = message
        });
    }

    /// <summary>
    /// A client that connects after an install learns it was updated; otherwise it learns of an
    /// update waiting.
    /// </summary>
    private async void OnClientConnected()
    {
        if (_wasUpdated)
        {
            _wasUpdated = false;
            await SendStatusAsync(UpgradeStatus.Updated, string.Empty);
            return;
        }

        if (_serviceStore.UpdateData?.Status == UpgradeStatus.Avaliable)
        {
            await SendStatusAsync(UpgradeStatus.Avaliable, _serviceStore.UpdateData.Version);
        }
    }

    /// <summary>
    /// Reads and clears the "Updated" mark the installer leaves after an upgrade.
    /// </summary>
    private bool ReadUpdatedMark()
    {
        try
        {
            if (_serviceRegistryProvider.ReadUpdatedValue() == 0)
            {
                return false;
            }
            _serviceRegistryProvider.DeleteUpdatedValue();
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Null when the updater is missing, fails to start or prints no result.
    /// </summary>
    private async Task<UpdateOutputDTO?> RunUpdaterAsync(string arguments)
    {
        try
        {
            var startInfo = new ProcessStartInfo(UpdaterPath, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
            };

            using var process = Process.Start(startInfo) ?? throw new InvalidOperationException("Updater did not start");
            _updaterProcess = process;
            string output = await process.StandardOutput.ReadToEndAsync();
            await process.WaitForExitAsync();

            return output.ConvertToUpdateOutputDTO();
        }
        catch (Exception ex)
        {
            await _logger.LogError($"Failed running updater '{arguments}', exception: '{ex.Message}'");
            return null;
        }
        finally
        {
            _updaterProcess = null;
        }
    }

    private async Task CheckForUpdateAsync()
    {
        var updateData = await RunUpdaterAsync(Settings.AutoUpdate ? "/s /u" : "/s");
        if (updateData is null)
        {
            return;
        }

        _serviceStore.SetUpdateData(updateData);
        if (updateData.Status == UpgradeStatus.Avaliable)
        {
            await _logger.LogInfo($"Update available, version: '{updateData.Version}'");
            await SendStatusAsync(UpgradeStatus.Avaliable, updateData.Version);
        }
    }

    /// <summary>
    /// The check runs in the background, so the service start does not wait for the update server.
    /// </summary>
    internal Task InitializeAsync()
    {
        _wasUpdated = ReadUpdatedMark();
        _asyncPipeHandler.ClientConnected += OnClientConnected;
        _ = Task.Run(CheckForUpdateAsync);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Installs the update; a silent run (asked by the cloud) reports nothing to the client.
    /// </summary>
    internal async Task StartUpdateAsync(bool isSilent)
    {
        if (_updaterProcess is not null)
        {
            await _logger.LogWarning("Update is already running");
            return;
        }

        await _logger.LogInfo("Starting update");
        if (!isSilent)
        {
            await SendStatusAsync(UpgradeStatus.Progressing, _serviceStore.UpdateData?.Version ?? string.Empty);
        }

        var updateData = await RunUpdaterAsync("/s /u");
        if (updateData is not null)
        {
            _serviceStore.SetUpdateData(updateData);
            try
            {
                _serviceRegistryProvider.ResetUpdateCanceledValue();
            }
            catch (Exception)
            {
                // No cancel count was stored.
            }
        }

        var status = updateData?.Status ?? UpgradeStatus.Failed;
        await _logger.LogInfo($"Update finished, status: '{status}'");
        if (!isSilent)
        {
            await SendStatusAsync(status, updateData?.Version ?? string.Empty);
        }
    }

    /// <summary>
    /// Counts how often the user declined the update.
    /// </summary>
    internal async Task UpdateCanceledAsync()
    {
        int canceled = 0;
        try
        {
            canceled = _serviceRegistryProvider.GetUpdateCanceledValue();
        }
        catch (Exception)
        {
            // No count stored yet.
        }

        _serviceRegistryProvider.IncreaseUpdateCanceledValue(canceled + 1);
        await _logger.LogInfo($"User canceled update, canceled '{canceled + 1}' times");
    }

    public void Dispose()
    {
        _asyncPipeHandler.ClientConnected -= OnClientConnected;
        try
        {
            _updaterProcess?.Kill();
        }
        catch (Exception)
        {
            // The updater has already exited.
        }
    }
}
