/*
 * Coordinates the update flow by reacting to events from the download, file, version and
 * installation services and from the updater store. CheckForUpdatesAsync fetches the server
 * version. When that version is newer, it either reuses matching files already on disk or clears
 * them and downloads the update data file. When that file arrives, the file service is
 * initialized, and setting update data in the store starts the download of the listed files. When
 * those finish, validation and an existence check decide between UpdateAvaliableEvent and the
 * error path. ExecuteUpdateAsync then runs the installer. The success, up-to-date and error paths
 * each clean up files before raising their event.
 */
using System.Diagnostics;
using Solvelia.AutoUpdater.Core.Extensions;
using Solvelia.AutoUpdater.Core.Models;
using Solvelia.AutoUpdater.Core.Services.Download;
using Solvelia.AutoUpdater.Core.Services.Files;
using Solvelia.AutoUpdater.Core.Services.Installation;
using Solvelia.AutoUpdater.Core.Services.Validation;
using Solvelia.AutoUpdater.Core.Services.Versions;
using Solvelia.AutoUpdater.Core.Stores;

namespace Solvelia.AutoUpdater.Core.Services;

internal class UpdateService : ServiceBase, IUpdateService
{
    private readonly IInstallationService _installationService;
    private readonly IFileService _fileService;
    private readonly IDownloadService _downloadService;
    private readonly IValidationService _validationService;
    private readonly IVersionService _versionService;
    private readonly UpdaterStore _updaterStore;
    /// <summary>
    /// Progress&lt;double&gt; posts each report to the synchronization context captured when the
    /// constructor runs, so UpdateProgressEvent is raised on that context if one exists.
    /// </summary>
    private readonly Progress<double> _overallProgress;

    public event Action? UpdateAvaliableEvent;
    public event Action? UpdateErrorEvent;
    public event Action? UpdateSuccessEvent;
    public event Action<double>? UpdateProgressEvent;

    public string ChanglogUrl
        => Configurations.ChangeLogUrl;

    public string LastMessage
        => _updaterStore.LastMessage;

    public UpdateService(IInstallationService installationService,
        IFileService fileService,
        IDownloadService downloadService,
        IValidationService validationService,
        IVersionService versionService,
        ConfigurationStore configurationStore,
        UpdaterStore updaterStore)
        : base(updaterStore, configurationStore)
    {
        _installationService = installationService;
        _updaterStore = updaterStore;
        _fileService = fileService;
        _downloadService = downloadService;
        _validationService = validationService;
        _versionService = versionService;


        _overallProgress = new Progress<double>(OnUpdateProgress);
        // Subscribes in the constructor, so collaborator events are handled from the moment this
        // service exists; nothing here unsubscribes them.
        RegisterEvents();
    }

    private void RegisterEvents()
    {
        _updaterStore.SetUpdateDataEvent += OnSetUpdateData;

        _fileService.MissingUpdateFileEvent += OnMissingUpdateFile;

        _downloadService.DownloadProgressEvent += OnDownloadProgress;
        _downloadService.DownloadFailedEvent += OnDownloadFailed;
        _downloadService.DownloadCompletedEvent += OnDownloadCompleted;
        _downloadService.DownloadCanceledEvent += OnDownLoadCanceled;

        _versionService.UpToDateEvent += OnUpToDate;
        _versionService.VersionCheckErrorEvent += OnVersionCheckError;

        _installationService.InstallerCompletedEvent += OnInstallerCompleted;
        _installationService.InstallerFailedEvent += OnInstallerFailed;
        _installationService.InstallerProgressEvent += OnInstallerProgress;

    }

    private void ReportOverallProgress(IProgress<double> progress, double percentage)
    {
        // Rounds to two places and stores the value, so the installer's fixed step adds onto it,
        // then reports half; for example 37.456 is stored as 37.46 and reported as 18.73.
        _updaterStore.OverAllProgress = Math.Round(percentage, 2);

        progress.Report(_updaterStore.OverAllProgress / 2);
    }

    /// <summary>
    /// Because this is async void, the store's raiser does not wait for the downloads, and an
    /// exception escaping them is not returned to that raiser.
    /// </summary>
    private async void OnSetUpdateData()
    {
        await _downloadService.DownloadFilesAsync();
    }

    private void OnUpdateSuccess()
    {
        _fileService.CleanUp();
        _updaterStore.SetCurrentUpdaterStatus(UpdaterStatus.Success);
        UpdateSuccessEvent?.Invoke();
    }

    private void OnUpdateError()
    {
        _fileService.CleanUp();
        _updaterStore.SetCurrentUpdaterStatus(UpdaterStatus.Error);
        UpdateErrorEvent?.Invoke();
    }

    private void OnUpdateProgress(double percentage)
    {
        UpdateProgressEvent?.Invoke(percentage);
    }

    private void OnUpToDate()
    {
        // Reached when the installed version is at least the server's. The version service has
        // already set status to UpToDate, and success is raised without any install.
        _fileService.CleanUp();
        UpdateSuccessEvent?.Invoke();
    }

    private void OnVersionCheckError()
    {
        OnUpdateError();
    }

    private async void OnMissingUpdateFile()
    {
        await _downloadService.DownloadUpdateDataFileAsync();
    }

    private void OnDownloadProgress(double progress)
    {
        ReportOverallProgress(_overallProgress, progress);
    }

    /// <summary>
    /// The update data file and the payload files arrive through the same event; the flag chooses
    /// between initializing the file service and validating the payload.
    /// </summary>
    private void OnDownloadCompleted(bool isUpdateFile)
    {
        if (isUpdateFile)
        {
            _fileService.Initialize();
            return;
        }

        CheckUpdateFiles();
    }

    private void OnDownloadFailed()
    {
        OnUpdateError();
    }

    private void OnDownLoadCanceled()
    {
        OnUpdateError();
    }

    private void OnInstallerFailed()
    {
        OnUpdateError();
    }

    private void OnInstallerCompleted()
    {
        OnUpdateSuccess();
    }

    private void OnInstallerProgress(double installerProgress)
    {
        ReportOverallProgress(_overallProgress, installerProgress);
    }

    private void CheckUpdateFiles()
    {
        // Checksum validation runs before the existence check, and either failure leads to the
        // error path with the reason left in LastMessage.
        if (!_validationService.ValidateDownloadedFile())
        {
            OnUpdateError();
            return;
        }

        if(!CheckForDownloadedFiles())
        {
            OnUpdateError();
            return;
        }

        UpdateAvaliableEvent?.Invoke();
    }

    private bool CheckForDownloadedFiles()
    {
        try
        {
            // Success means the call returned without throwing; an exception's message becomes
            // LastMessage.
            _fileService.DownloadedFilesExists();
            return true;
        }

        catch (Exception ex)
        {
            _updaterStore.SetLastMessage(ex.Message);
            return false;
        }

    }

    /// <summary>
    /// Lets a check reuse earlier downloads: true only when the downloaded files are present and
    /// the version read from the local file equals the server version exactly.
    /// </summary>
    private bool CheckUpdatesFormLocal(Version version)
    {
        if (!CheckForDownloadedFiles())
            return false;

        Version updaterLocalVersion;
        try
        {
            updaterLocalVersion = _fileService.GetVersionFromFile();
        }
        catch (Exception ex)
        {
             _updaterStore.SetLastMessage(ex.Message);
             return false;
        }

        if (version != updaterLocalVersion)
            return false;

        return true;
    }

    public async Task CheckForUpdatesAsync()
    {
        _fileService.CleanupWrongDirectory();
        _updaterStore.SetCurrentUpdaterStatus(UpdaterStatus.Checking);
       

        Version? newVersion = await _versionService.GetUpdateVersionAsync();

        // Null means the version service already raised its error event, which led to
        // OnUpdateError, so nothing more is done.
        if (newVersion == null)
            return;

        // False covers both the up-to-date case and the error case; either way the version service
        // has already raised the matching event.
        if (!_versionService.CompareVersions(newVersion))
            return;


        // Missing or mismatched local files are removed before a fresh download of the update data
        // file, and the completion of that download continues the chain.
        if (!CheckUpdatesFormLocal(newVersion))
        {     
            _fileService.CleanUp();
            await _downloadService.DownloadUpdateDataFileAsync();
            return;
        }

        UpdateAvaliableEvent?.Invoke();
    }

    public async Task ExecuteUpdateAsync()
    {
        // Status is set before the installer starts; the outcome arrives later through the
        // installer's events.
        _updaterStore.SetCurrentUpdaterStatus(UpdaterStatus.Progressing);
        await _installationService.ExecuteInstallerAsync();
    }

    public async Task OpenChanglogUrl(string changelogUrl)
    {
        try
        {
            // The timeout is Configurations.DownloadTimeout seconds. Both validations must pass
            // before the URL is opened through the shell, and any failure is swallowed without a
            // message or event.
            Cts = new CancellationTokenSource();
            Cts.CancelAfter(TimeSpan.FromSeconds(Configurations.DownloadTimeout));
            changelogUrl.ValidateUrl(Configurations.HttpAllowed);
            await changelogUrl.ValidateChangelogUrl(Configurations.HttpAllowed, Cts.Token);

            Process.Start(new ProcessStartInfo()
            {
                FileName = changelogUrl,
                UseShellExecute = true
            });
            
        }
        catch (Exception)
        {
        }
    }
}
