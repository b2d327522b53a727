/*
 * Immutable bundle that DownloadAsync passes to DownloadFile: source URL, destination path,
 * display name, the token that cancels the transfer on timeout, and an optional sink for
 * percentage progress.
 */
namespace Solvelia.AutoUpdater.Core.Models
{
    internal class DownloadData
    {
        public string Url { get; }
        public string FilePath { get; }
        public string FileName { get; }
        public CancellationToken CtsToken { get; }
        public IProgress<double>? Progress { get; }

        public DownloadData(string url, string filePath, string fileName, CancellationToken ctsToken,
            IProgress<double>? progress)
        {
            Url = url;
            FilePath = filePath;
            FileName = fileName;
            CtsToken = ctsToken;
            Progress = progress;
        }
    }
}
