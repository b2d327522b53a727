/*
 * Downloads files from the update server into the working directory and reports progress through
 * events and UpdaterStore. DownloadUpdateDataFileAsync fetches the listing file;
 * DownloadFilesAsync then fetches each file named in UpdaterStore.UpdateData, which must already
 * be set. Each download goes through DownloadAsync: check the installed context, validate the
 * update URL, build the request URI from the installer checksum and file name, keep the file name
 * inside the working directory, stream the body to disk, and record a DownloadComplete. Download
 * errors are caught and turned into the store's last message plus a failed or canceled event.
 */
using Solvelia.AutoUpdater.Core.Extensions;
using Solvelia.AutoUpdater.Core.Models;
using Solvelia.AutoUpdater.Core.Stores;

namespace Solvelia.AutoUpdater.Core.Services.Download
{
    internal class DownloadService : ServiceBase, IDownloadService
    {
        private readonly UpdaterStore _updaterStore;

        public event Action? DownloadStartedEvent;
        public event Action<double>? DownloadProgressEvent;
        /// <summary>
        /// The flag is true only for the listing file, which lets subscribers tell the two
        /// completion kinds apart.
        /// </summary>
        public event Action<bool>? DownloadCompletedEvent;
        public event Action? DownloadFailedEvent;
        public event Action? DownloadCanceledEvent;

        public DownloadService(ConfigurationStore configurationStore, UpdaterStore updaterStore)
            : base(updaterStore, configurationStore)
        {
            _updaterStore = updaterStore;
        }

        private void OnDownloadStarted(string msg)
        {
            _updaterStore.SetLastMessage(msg);
            DownloadStartedEvent?.Invoke();
        }

        private void OnDownloadFailed(string msg)
        {
            _updaterStore.SetLastMessage(msg);
            DownloadFailedEvent?.Invoke();
        }

        private void OnDownloadCompleted(string message, bool isUpdateData = false)
        {
            _updaterStore.SetLastMessage(message);
            DownloadCompletedEvent?.Invoke(isUpdateData);
        }

        private void OnDownloadProgress(double percentage)
        {
            DownloadProgressEvent?.Invoke(percentage);
        }

        private void OnDownloadCanceled(string msg)
        {
            // Unlike the failure path, cancellation also sets the updater status to Error.
            _updaterStore.SetCurrentUpdaterStatus(UpdaterStatus.Error);
            _updaterStore.SetLastMessage(msg);
            DownloadCanceledEvent?.Invoke();
        }

        /// <summary>
        /// Resolves fileName against the working directory and accepts it only if the result stays
        /// inside. With WorkingDir "C:\w", "a.zip" gives "C:\w\a.zip" and is accepted, while
        /// "..\x.exe" gives "C:\x.exe" and is rejected. The trailing separator on the prefix keeps
        /// "C:\w2\a" from matching "C:\w". An empty WorkingDir means the current directory, and
        /// case is ignored.
        /// </summary>
        private bool IsInWorkingDir(string fileName)
        {
            var baseDir = Path.GetFullPath(string.IsNullOrEmpty(WorkingDir) ? "." : WorkingDir);
            var fullPath = Path.GetFullPath(Path.Combine(baseDir, fileName));
            var prefix = Path.EndsInDirectorySeparator(baseDir) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }

        private static async Task DownloadFile(HttpResponseMessage response, DownloadData downloadData)
        {
            var totalBytes = response.Content.Headers.ContentLength;

            // The percentage needs the total, so a missing Content-Length aborts with an
            // ArgumentException; DownloadAsync's general handler reports it as a failure.
            if (totalBytes == null)
            {
                throw new ArgumentException("Content-Length header is missing, unable to determine file size");
            }

            await using var fileStream = File.Create(downloadData.FilePath);
            long bytesRead = 0;
            var buffer = new byte[4096];

            await using var contentStream = await response.Content.ReadAsStreamAsync(downloadData.CtsToken);
            int bytesReadThisRound;
            // The loop ends at end of stream or once the token is cancelled; a cancel then throws
            // below, so a cut-off file is not taken as downloaded. ReadAsync and WriteAsync can
            // also throw on cancel.
            while ((bytesReadThisRound = await contentStream.ReadAsync(buffer, downloadData.CtsToken)) > 0 &&
                   !downloadData.CtsToken.IsCancellationRequested)
            {
                await fileStream.WriteAsync(buffer.AsMemory(0, bytesReadThisRound), downloadData.CtsToken);

                bytesRead += bytesReadThisRound;
                // Percentage of the declared length: 2048 of 8192 bytes reports 25.
                downloadData.Progress?.Report((double)bytesRead / totalBytes.GetValueOrDefault() * 100);
            }

            downloadData.CtsToken.ThrowIfCancellationRequested();
        }

        private async Task<bool> DownloadAsync(IProgress<double>? progress, string fileName, bool isUpdateData)
        {
            IEnumerable<string>? headers = null;

            // Checked first because the request URI is built from the installer checksum.
            if (InstalledAppContext == null || string.IsNullOrEmpty(InstalledAppContext.CurrentInstallerChecksum))
            {
                OnDownloadFailed("Installed app context couldn't be read.");
                return false;
            }

            try
            {
                // Each download gets a new source, and the timeout starts here, so it covers the
                // certificate check, the response headers and the whole body.
                Cts = new CancellationTokenSource();
                Cts.CancelAfter(TimeSpan.FromSeconds(Configurations.DownloadTimeout));

                UpdateUrl.ValidateUrl(Configurations.HttpAllowed);
                await UpdateUrl.ValidateUrlCertificatesAsync(Configurations.HttpAllowed, InstalledAppContext, Cts.Token);

                var url = CreateUri(InstalledAppContext.CurrentInstallerChecksum, fileName).ToString();
                // Checked before anything is written, so a listing entry such as "..\x.exe" never
                // reaches File.Create.
                if (!IsInWorkingDir(fileName))
                {
                    throw new InvalidOperationException($"File name '{fileName}' is not valid.");
                }

                var destinationFilePath = Path.Combine(WorkingDir, fileName);

                var downloadData = new DownloadData(url, destinationFilePath, fileName, Cts.Token, progress);

                OnDownloadStarted($"Download of '{downloadData.FileName}' started");

                using var httpClient = CreateHttpClient(InstalledAppContext!);
                using var response = await httpClient.GetAsync(downloadData.Url,
                    HttpCompletionOption.ResponseHeadersRead, downloadData.CtsToken);

                // Read before EnsureSuccessStatusCode, so the HttpRequestException handler can
                // report the server's status message instead of the generic exception text.
                headers = response.Headers.GetHeaderValues();

                response.EnsureSuccessStatusCode();

                await DownloadFile(response, downloadData);

                // Only successful downloads are recorded; the type comes from the extension, so
                // "setup.exe" gives Exe.
                _updaterStore.AddDownloadedFilePath(
                    new DownloadComplete(
                        destinationFilePath,
                        fileName,
                        isUpdateData,
                        fileName.GetFileType()
                    )
                );
                return true;
            }
            catch (HttpRequestException ex)
            {
                var msg = headers.ConvertHeaderValueToString(ex);
                OnDownloadFailed($"Download of '{fileName}' failed. Reason: {msg}");
            }
            catch (TaskCanceledException)
            {
                OnDownloadCanceled(
                    $"Download of '{fileName}' failed. Reason: Failed receiving response within {Configurations.DownloadTimeout} seconds.");
            }
            catch (Exception ex)
            {
                OnDownloadFailed($"Download of '{fileName}' failed. Reason: {ex.Message}");
            }

            return false;
        }

        private Progress<double>? CreateProgressObject()
        {
            try
            {
                // A new Progress per file, so each download reports its own 0 to 100 range through
                // DownloadProgressEvent.
                return new Progress<double>(OnDownloadProgress);
            }
            catch (ArgumentNullException)
            {
                return null;
            }
        }

        private async Task DownloadUpdateFiles()
        {
            if (_updaterStore.UpdateData == null)
            {
                OnDownloadCanceled("No files to download.");
                return;
            }

            var filesToDownload = _updaterStore.UpdateData.GetFileCollection();

            // Files download one after another; a failed file raises its own failure event, and
            // the loop moves on to the next.
            foreach (var file in filesToDownload)
            {
                var progress = CreateProgressObject();
                await DownloadAsync(progress, file.FileName, false);
            }

            // Counts listed files, not successful downloads.
            OnDownloadCompleted($"Downloaded {filesToDownload.Count()} files.");
        }

        public async Task DownloadFilesAsync()
        {
            _updaterStore.OverAllProgress = 0;
            await DownloadUpdateFiles();
        }

        public async Task DownloadUpdateDataFileAsync()
        {
            var progress = CreateProgressObject();
            // A failed download has already raised the failure event; reporting it as completed
            // would start it again through the missing-file event, without end.
            if (!await DownloadAsync(progress, Configurations.UpdateDataFileName, true))
                return;
            OnDownloadCompleted($"Successfully downloaded {Configurations.UpdateDataFileName}.", true);
        }
    }
}
