/*
 * One entry of an update listing: checksum, extension-derived type, and a file name that the
 * services combine with the working directory.
 */
namespace Solvelia.AutoUpdater.Core.Models
{
    public class DownloadFile
    {
        public Checksum Checksum { get; } = new(string.Empty, string.Empty);

        public FileType FileType { get; } = FileType.None;

        public string FileName { get; } = string.Empty;
        
        public DownloadFile(Checksum checksum, FileType fileType, string fileName)
        {
            Checksum = checksum;
            FileType = fileType;
            FileName = fileName;
        }
    }
}
