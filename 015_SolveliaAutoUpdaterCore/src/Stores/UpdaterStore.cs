/*
 * Holds the mutable state shared by the updater services: app context, update data, status, last
 * message, progress, version and downloaded file paths. Values change only through its setter
 * methods, except OverAllProgress, which the installation and update services both write directly.
 * SetUpdateData also raises SetUpdateDataEvent, which UpdateService answers by starting the file
 * downloads, so calling it has that side effect.
 */
using Solvelia.AutoUpdater.Core.Models;

namespace Solvelia.AutoUpdater.Core.Stores;

internal sealed class UpdaterStore
{
    private InstalledAppContext? _installedAppContext;
    private UpdateData? _updateData;
    private string _lastMessage = string.Empty;
    private UpdaterStatus _currentStatus;
    private string _downloadedUpdateDataPath = string.Empty;
    private string _downloadedZipFilePath = string.Empty;
    private readonly List<string> _downloadedFilePaths = [];
    private string _updateVersion = string.Empty;
    public event Action? SetUpdateDataEvent;
    public InstalledAppContext? InstalledAppContext
        => _installedAppContext;
    /// <summary>
    /// Starts at 0; UpdateService stores rounded download and installer values here, and the
    /// installer adds its step on top.
    /// </summary>
    public double OverAllProgress
    { get; set; } = new();
    public string LastMessage
        => _lastMessage;
    public UpdateData? UpdateData
        => _updateData;
    public string UpdateVersion
        => _updateVersion;
    public UpdaterStatus CurrentUpdaterStatus
        => _currentStatus;
    /// <summary>
    /// The working and installer paths are fixed under Program Files and do not follow
    /// ConfigurationStore's folder name; the installer sits inside the working directory.
    /// </summary>
    public string WorkingDir
        => GetWorkingDir();
    public IEnumerable<string> DownloadedFilePaths
        => GetDownloadedFilePaths();
    public string DownloadedUpdateDataPath
        => _downloadedUpdateDataPath;
    public string DownloadedInstallerPath
        => GetInstallerPath();
    public string DownloadedZipFilePath
        => _downloadedZipFilePath;

    private void OnSetUpdateData(string msg)
    {
        _lastMessage = msg;
        SetUpdateDataEvent?.Invoke();
    }

    private static string GetInstallerPath()
    {
        try
        {
            return Path.GetFullPath(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                "Solvelia VPN Client",
                "Updater",
                "solvelia-vpn-client.exe"));
        }
        catch (Exception)
        {

            return string.Empty;
        }
    }

    private IEnumerable<string> GetDownloadedFilePaths()
    {
        try
        {
            // Returns a copy, so callers cannot change the stored list, and later additions do not
            // appear in a list already handed out.
            return [.. _downloadedFilePaths];
        }
        catch (Exception)
        {

            return Array.Empty<string>();
        }

    }

    private static string GetWorkingDir()
    {
        try
        {
            return Path.GetFullPath(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                "Solvelia VPN Client",
                "Updater"));
        }
        catch (Exception)
        {

            return string.Empty;
        }
    }

    public void SetInstalledAppContext(InstalledAppContext installedAppContext)
        => _installedAppContext = installedAppContext;

    /// <summary>
    /// The event fires after the field is set, so handlers see the new data.
    /// </summary>
    public void SetUpdateData(UpdateData updateData)
    {
        _updateData = updateData;
        OnSetUpdateData("Successfully initialized.");
    }

    /// <summary>
    /// The update data file replaces the single slot kept for it. Every other file is appended,
    /// duplicates included, and a zip file also becomes the tracked zip path, with the latest one
    /// kept.
    /// </summary>
    public void AddDownloadedFilePath(DownloadComplete downloadComplete)
    {
        if (downloadComplete.IsUpdateFile)
        {
            _downloadedUpdateDataPath = downloadComplete.FilePath;
            return;
        }
        
        _downloadedFilePaths.Add(downloadComplete.FilePath);

        if(downloadComplete?.FileType == FileType.Zip)
            _downloadedZipFilePath = downloadComplete.FilePath;

    }

    public void SetCurrentUpdaterStatus(UpdaterStatus updaterStatus)
        => _currentStatus = updaterStatus;

    public void SetLastMessage(string message)
        => _lastMessage = message;

    public void SetUpdateVersion(string versionString)
        => _updateVersion = versionString;
}
