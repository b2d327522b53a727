/*
 * Snapshot of the installed application built by RegistryProvider: app identifier, current
 * installer checksum, version and license id, with the architecture fixed to "x86-64".
 * DownloadService refuses to download when the checksum is empty.
 */
namespace Solvelia.AutoUpdater.Core.Models
{
    internal class InstalledAppContext
    {
        public string AppGuid { get; } = string.Empty;
        public string CurrentInstallerChecksum { get; } = string.Empty;
        public string Architecture => "x86-64";
        public string Version { get; } = string.Empty;

        public string LicenseId { get; } = string.Empty;

        public InstalledAppContext(string appGuid, string currentInstallerChecksum, string version, string licenseId)
        {
            AppGuid = appGuid;
            CurrentInstallerChecksum = currentInstallerChecksum;
            Version = version;
            LicenseId = licenseId;
        }
    }
}
