/*
 * Holds the fixed updater configuration and derives the installed version from the file version of
 * the client executable under Program Files. The caller can choose only the update URL and the
 * HTTP switch; everything else, including the 60-second timeout, is fixed here.
 */
using System.Diagnostics;
using Solvelia.AutoUpdater.Core.Models;

namespace Solvelia.AutoUpdater.Core.Stores;

internal class ConfigurationStore
{
    private const bool HTTP_REQUESTS_ALLOWED = false;
    private const int DOWNLOAD_TIMEOUT_IN_SENCONDS = 60;
    private readonly UpdateConfigurations _updateConfigurations;

    public UpdateConfigurations UpdateConfigurations
        => _updateConfigurations;

    public string LocalExePath
        => GetLocalExePath();

    /// <summary>
    /// Recomputed on every read, so it reflects the executable currently on disk.
    /// </summary>
    public string InstalledVersion
        => GetLocalVersion();

    /// <summary>
    /// The program's container leaves both at their defaults; another update server, such as a
    /// loopback stand-in over HTTP, is given here.
    /// </summary>
    public ConfigurationStore(string updateUrl = "https://update-001.vpn-client.example/",
        bool httpAllowed = HTTP_REQUESTS_ALLOWED)
    {
        _updateConfigurations = new UpdateConfigurations(
            "Solvelia VPN Client",
            "Solvelia VPN Client.exe",
            "Solvelia VPN Client",
            "sha1sums.txt",
            updateUrl,
            "https://wiki.vpn-client.example/",
            httpAllowed,
            DOWNLOAD_TIMEOUT_IN_SENCONDS);
    }

    private string GetLocalExePath()
    {
        try
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                UpdateConfigurations.InstallFolderName,
                UpdateConfigurations.ApplicationExe);
        }
        catch (Exception)
        {
            // A path that cannot be built yields an empty string instead of an exception.
            return string.Empty;
        }
    }

    private string GetLocalVersion()
    {
        try
        {
            FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(LocalExePath);
            return $"{fileVersion.FileMajorPart}.{fileVersion.FileMinorPart}.{fileVersion.FileBuildPart}";
        }
        catch (Exception)
        {
            // A missing or unreadable executable gives null, which VersionService reports as no
            // installed client.
            return null!;
        }
    }
}
