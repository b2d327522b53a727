/*
 * Manages the update files in the working directory: loads the listing into UpdaterStore, checks
 * that downloaded files exist, reads the VERSION file and deletes files afterwards. Initialize
 * raises MissingUpdateFileEvent, with the missing item as the last message, when the listing is
 * absent or unparseable or the installed context is not yet set; otherwise it stores the parsed
 * UpdateData for DownloadService. CleanUp deletes each listed file inside the working directory
 * and then the listing, while CleanupWrongDirectory removes a fixed set of names from the Windows
 * system folder.
 */
using Solvelia.AutoUpdater.Core.Extensions;
using Solvelia.AutoUpdater.Core.Models;
using Solvelia.AutoUpdater.Core.Stores;

namespace Solvelia.AutoUpdater.Core.Services.Files
{
    internal class FileService : ServiceBase, IFileService
    {
        private readonly UpdaterStore _updaterStore;

        public event Action? MissingUpdateFileEvent;

        private string UpdateFileName => Configurations.UpdateDataFileName;

        public FileService(ConfigurationStore configurationStore, UpdaterStore updaterStore)
            : base(updaterStore, configurationStore)
        {
            _updaterStore = updaterStore;
        }

        /// <summary>
        /// Same containment check as in DownloadService: entries resolving outside the working
        /// directory are rejected, and case is ignored.
        /// </summary>
        private bool IsInWorkingDir(string fileName)
        {
            var baseDir = Path.GetFullPath(string.IsNullOrEmpty(WorkingDir) ? "." : WorkingDir);
            var fullPath = Path.GetFullPath(Path.Combine(baseDir, fileName));
            var prefix = Path.EndsInDirectorySeparator(baseDir) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }

        private void OnMissingFileEvent(string msg)
        {
            _updaterStore.SetLastMessage(msg);
            MissingUpdateFileEvent?.Invoke();
        }

        private void SetUpdateData()
        {
            // Reported through the missing-file event, so RegistryProvider.Initialize has to run
            // before this.
            if (_updaterStore.InstalledAppContext == null)
            {
                OnMissingFileEvent("InstalledAppContext");
                return;
            }

            // Opens the path as a file; a parse failure also gives null and is reported as a
            // missing file.
            var data = DownloadedUpdateDataPath.ConvertFromText();

            if (data == null)
            {
                OnMissingFileEvent(UpdateFileName);
                return;
            }

            _updaterStore.SetUpdateData(data);
        }

        public void Initialize()
        {
            if (!File.Exists(DownloadedUpdateDataPath))
            {
                OnMissingFileEvent(UpdateFileName);
                return;
            }

            SetUpdateData();
        }

        public void DownloadedFilesExists()
        {
            var counter = 0;

            var updateDataFile = Path.Combine(WorkingDir, UpdateFileName);

            if (!File.Exists(updateDataFile))
            {
                // Failures here throw InvalidOperationException instead of raising the event, so
                // callers must catch.
                throw new InvalidOperationException($"Missing '{UpdateFileName}'.");
            }

            var updateData = updateDataFile.ConvertFromText() ?? throw new InvalidOperationException();

            foreach (var file in updateData.FileCollection)
            {
                // An entry resolving outside the working directory is not counted even if the file
                // exists.
                if (IsInWorkingDir(file.FileName) && File.Exists(Path.Combine(WorkingDir, file.FileName)))
                {
                    counter += 1;
                }
            }

            // Passes only when exactly three counted files exist; any other count, higher or
            // lower, throws.
            if (counter != 3)
            {
                throw new InvalidOperationException("Missing files from server.");
            }
        }

        public Version? GetVersionFromFile()
        {
            var vFile = Path.Combine(WorkingDir, "VERSION");

            if (!File.Exists(vFile))
            {
                throw new InvalidOperationException("Version files doesn't exists.");
            }

            // Throws if the content does not parse as a version such as "1.2.3".
            return System.Version.Parse(File.ReadAllText(vFile));
        }

        public void CleanUp()
        {
            try
            {
                var updateDataFile = Path.Combine(WorkingDir, UpdateFileName);

                if (!File.Exists(updateDataFile))
                {
                    return;
                }
                
                // Without a readable listing, no file names are known, so the downloaded files
                // stay in place.
                var updateData = updateDataFile.ConvertFromText();

                if (updateData == null)
                {
                    return;
                }

                foreach (var downloadFile in updateData.FileCollection)
                {
                    if (!IsInWorkingDir(downloadFile.FileName))
                    {
                        continue;
                    }

                    Path.Combine(WorkingDir, downloadFile.FileName)
                        .DeleteFile();
                }
                
                // Deleted last because the names come from it; DeleteFile swallows its own errors,
                // so the listing goes even if some files remain.
                updateDataFile.DeleteFile();
            }
            catch (Exception ex)
            {
                // Errors only go to standard error; CleanUp does not throw to its caller.
                ex.Message.WriteError();
            }
        }

        public void CleanupWrongDirectory()
        {
            try
            {
                var systemDir = Environment.GetFolderPath(Environment.SpecialFolder.System);

                var files = new List<string>();

                files.Add(Path.Combine(systemDir, "VERSION"));
                files.Add(Path.Combine(systemDir, "sha1sums.txt"));
                files.Add(Path.Combine(systemDir, "DOWNLOAD_DONE"));
                files.Add(Path.Combine(systemDir, "solvelia-vpn-client.exe"));

                // The first failing delete ends the loop, leaving later files in place, and its
                // message goes to standard error.
                foreach (var file in files)
                {
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Message.WriteError();
            }
        }
    }
}
