/*
 * Download contract that reports its lifecycle through events: start, numeric progress, completion
 * with a flag, failure and cancellation, for both the update files and the update data file.
 */
using System;
using System.Threading.Tasks;

namespace Solvelia.AutoUpdater.Core.Services.Download
{
    public interface IDownloadService
    {
        event Action DownloadStartedEvent;
        event Action<double> DownloadProgressEvent;
        event Action<bool> DownloadCompletedEvent;
        event Action DownloadFailedEvent;
        event Action DownloadCanceledEvent;

        Task DownloadFilesAsync();
        Task DownloadUpdateDataFileAsync();
    }
}
