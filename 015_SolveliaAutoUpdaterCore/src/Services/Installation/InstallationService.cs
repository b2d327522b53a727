/*
 * Runs the downloaded installer as a hidden child process and turns what happens to it into events
 * for the update flow. ExecuteInstallerAsync starts the process at the store's fixed installer
 * path, attaches line handlers to both redirected streams, waits for exit and then detaches them.
 * Each non-empty stdout line becomes the last message and raises the shared overall progress by a
 * fixed step, while stderr lines only update the last message. When the process exits, the
 * completed event fires whatever the exit code; the failed event fires only for an exception
 * thrown while starting or waiting.
 */
using System.Diagnostics;
using Solvelia.AutoUpdater.Core.Models;
using Solvelia.AutoUpdater.Core.Stores;

namespace Solvelia.AutoUpdater.Core.Services.Installation;

internal class InstallationService : ServiceBase, IInstallationService
{

    private readonly UpdaterStore _updaterStore;
    /// <summary>
    /// Fixed step added to the store's overall progress for each non-empty installer output line,
    /// so the total depends on how many lines the installer writes.
    /// </summary>
    private const double INSTALLER_PROGRESS = 15;

    public event Action? InstallerStartedEvent;
    public event Action<double>? InstallerProgressEvent;
    public event Action? InstallerCompletedEvent;
    public event Action? InstallerFailedEvent;

    public InstallationService(UpdaterStore updaterStore,
        ConfigurationStore configurationStore)
        : base(updaterStore, configurationStore)
    {
        _updaterStore = updaterStore;
    }

    private void OnInstallerStarted(string msg)
    {
        _updaterStore.SetLastMessage(msg);
        InstallerStartedEvent?.Invoke();
    }

    private void OnInstallerProgress(string data)
    {
        _updaterStore.SetLastMessage(data);

        // The compound assignment writes the new total back to the store and passes that same
        // total to listeners; for example a stored 100 becomes 115 and 115 is raised, which
        // UpdateService then halves when it reports progress.
        InstallerProgressEvent?.Invoke(_updaterStore.OverAllProgress += INSTALLER_PROGRESS);
    }

    private void OnInstallerCompletedEvent(string msg)
    {
        _updaterStore.SetLastMessage(msg);
        InstallerCompletedEvent?.Invoke();
    }

    private void OnInstallerFailed(string msg)
    {
        _updaterStore.SetLastMessage(msg);
        InstallerFailedEvent?.Invoke();
    }

    private void OnInstallerErrorDataStreamReceived(string msg)
    {
        _updaterStore.SetLastMessage(msg);
    }

    private async Task ExecuteInstallerProcessTask()
    {
        var installerProcess = new Process
        {
            StartInfo = new ProcessStartInfo
            {
                FileName = DownloadedInstallerPath,
                Arguments = "/s",
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            }

        };

        try
        {
            OnInstallerStarted($"Update started");

            // The handlers are attached before Start so that no early line is lost.
            installerProcess.OutputDataReceived += OnOutputDataReceived;
            installerProcess.ErrorDataReceived += OnErrorDataReceived;

            installerProcess.Start();

            // These calls must follow Start, because asynchronous reading needs a running process
            // with redirection enabled.
            installerProcess.BeginOutputReadLine();
            installerProcess.BeginErrorReadLine();

            await installerProcess.WaitForExitAsync();
            // Runs only after the process has exited, so ExitCode can be read.
            FinilzeInstallerProcess(installerProcess);

        }

        catch (Exception ex)
        {
            // Detaches here too, so a failed run leaves no handlers on the process object; the
            // exception message becomes the last message.
            installerProcess.OutputDataReceived -= OnOutputDataReceived;
            installerProcess.ErrorDataReceived -= OnErrorDataReceived;

            OnInstallerFailed(ex.Message);

        }

    }

    private void FinilzeInstallerProcess(Process installerProcess)
    {
        installerProcess.OutputDataReceived -= OnOutputDataReceived;
        installerProcess.ErrorDataReceived -= OnErrorDataReceived;

        int exitCode = installerProcess.ExitCode;

        // A non-zero code still ends in the completed event; only the message differs, pointing to
        // logs in the temp folder.
        if (exitCode != 0)
        {
            OnInstallerCompletedEvent($"Update completed with exit code: {exitCode}. " +
            $"See logs in temp folder for more information.");
            
            return;
        }
        OnInstallerCompletedEvent($"Update completed successfully.");
    }

    private void OnOutputDataReceived(object sender, DataReceivedEventArgs args)
    {
        // Data is null when the stream closes; that case and blank lines are skipped so they
        // neither overwrite the message nor add progress.
        if (!string.IsNullOrEmpty(args.Data))
            OnInstallerProgress(args.Data);
    }

    private void OnErrorDataReceived(object sender, DataReceivedEventArgs args)
    {
        if (!string.IsNullOrEmpty(args.Data))
            OnInstallerErrorDataStreamReceived(args.Data);
    }

    public async Task ExecuteInstallerAsync()
    {
        await ExecuteInstallerProcessTask();
    }
}
