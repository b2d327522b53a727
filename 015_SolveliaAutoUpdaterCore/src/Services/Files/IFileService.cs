/*
 * File-handling contract: initialization, checks on downloaded files, reading a version from a
 * file and cleanup, with an event for a missing update file.
 */
using System;

namespace Solvelia.AutoUpdater.Core.Services.Files
{
    public interface IFileService
    {
        event Action MissingUpdateFileEvent;
        void Initialize();
        void DownloadedFilesExists();
        Version GetVersionFromFile();
        void CleanUp();

        void CleanupWrongDirectory();
    }
}
