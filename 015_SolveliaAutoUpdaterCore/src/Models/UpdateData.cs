/*
 * Files that make up an update, with a count set by whoever builds it.
 */
namespace Solvelia.AutoUpdater.Core.Models
{
    public class UpdateData
    {
        public int FilesCount { get; }
        public IEnumerable<DownloadFile> FileCollection { get; } = new List<DownloadFile>();


        public UpdateData(IEnumerable<DownloadFile> fileCollection, int filesCount)
        {
            FileCollection = fileCollection;
            FilesCount = filesCount;
        }

        /// <summary>
        /// Returns a copy, so callers are not affected by changes to the source collection; a null
        /// collection makes the List constructor throw, and that null is then returned as it is.
        /// </summary>
        public IEnumerable<DownloadFile> GetFileCollection()
        {
            try
            {
                return new List<DownloadFile>(FileCollection);
            }
            catch (ArgumentNullException)
            {
                return FileCollection;
            }
        }
    }
}
