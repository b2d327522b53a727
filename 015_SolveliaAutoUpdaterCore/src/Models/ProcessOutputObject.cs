/*
 * Status snapshot that combines update data, updater status, version and last message.
 */
namespace Solvelia.AutoUpdater.Core.Models
{
    public class ProcessOutputObject
    {
        public string UtcDateTime { get; }
        public UpdateData? UpdateData { get; }
        public UpdaterStatus UpdaterStatus { get; }
        public string UpdateVersion { get; }
        public string LastMessage { get; }

        public ProcessOutputObject(UpdateData? updateData, UpdaterStatus updaterStatus, string updateVersion, string lastMessage)
        {
            // Stamped at construction in the current culture's default date format, so the text
            // differs between machine locales.
            UtcDateTime = DateTime.UtcNow.ToString();
            UpdateData = updateData;
            UpdaterStatus = updaterStatus;
            UpdateVersion = updateVersion;
            LastMessage = lastMessage;
        }
    }
}
