/*
 * Immutable record of a finished download that DownloadService adds to UpdaterStore: local path,
 * name, whether it is the listing file, and its extension-derived type.
 */
namespace Solvelia.AutoUpdater.Core.Models
{
    public class DownloadComplete
    {
        public string FilePath { get; }
        public string FileName { get; }
        public bool IsUpdateFile { get; }
        
        public FileType FileType { get; }

        public DownloadComplete(string filePath, string fileName, bool isUpdateFile, FileType fileType)
        {
            FilePath = filePath;
            FileName = fileName;
            IsUpdateFile = isUpdateFile;
            FileType = fileType;
        }
    }
}
