/*
 * States the updater can report, from checking through an available update to success or error.
 */
namespace Solvelia.AutoUpdater.Core.Models
{
    public enum UpdaterStatus
    {
        Success,
        UpdateAvaliable,
        Error,
        UpToDate,
        Checking,
        Progressing,
    }
}
