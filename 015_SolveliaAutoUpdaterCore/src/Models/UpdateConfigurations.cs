/*
 * Immutable updater settings that services read through ConfigurationStore: install folder,
 * executable and registry key names, listing file name, update and changelog URLs, whether plain
 * HTTP is accepted, and the download timeout.
 */
namespace Solvelia.AutoUpdater.Core.Models
{
    internal class UpdateConfigurations
    {
        public string InstallFolderName { get; } = string.Empty;

        public string ApplicationExe { get; } = string.Empty;

        public string RegistryAppKey { get; } = string.Empty;

        public string UpdateDataFileName { get; } = string.Empty;

        public string UpdateUrl { get; } = string.Empty;

        public string ChangeLogUrl { get; } = string.Empty;

        public bool HttpAllowed { get; }

        /// <summary>
        /// Seconds. DownloadService passes it to CancelAfter, so it bounds the URL checks, the
        /// response headers and the body of each download together; the constructor replaces the
        /// 60.
        /// </summary>
        public int DownloadTimeout { get; } = 60;

        public UpdateConfigurations(string installFolderName, string applicationExe, string registryAppKey,
            string updateFileName, string updateUrl, string changelogUrl, bool httpAllowed, int downloadTimeout)
        {
            InstallFolderName = installFolderName;
            ApplicationExe = applicationExe;
            RegistryAppKey = registryAppKey;
            UpdateDataFileName = updateFileName;
            UpdateUrl = updateUrl;
            ChangeLogUrl = changelogUrl;
            HttpAllowed = httpAllowed;
            DownloadTimeout = downloadTimeout;
        }
    }
}
