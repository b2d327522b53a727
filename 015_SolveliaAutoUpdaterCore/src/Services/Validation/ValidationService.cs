/*
 * Checks downloaded files against the checksums in the update data held by the updater store, and
 * records the outcome as the store's last message.
 */
using System.IO;
using Solvelia.AutoUpdater.Core.Extensions;
using Solvelia.AutoUpdater.Core.Stores;

namespace Solvelia.AutoUpdater.Core.Services.Validation;

internal class ValidationService : ServiceBase, IValidationService
{
    private readonly UpdaterStore _updaterStore;

    public ValidationService(UpdaterStore updaterStore,
        ConfigurationStore configurationStore)
        : base(updaterStore, configurationStore)
    {
        _updaterStore = updaterStore;
    }

    private void OnInvalidData(string msg)
    {
        _updaterStore?.SetLastMessage(msg);
    }

    private void OnValidationSucceed(string msg)
    {
        _updaterStore?.SetLastMessage(msg);
    }

    private bool CompareChecksum(string checksumString)
    {
        // Without update data nothing can match, so any downloaded file fails.
        if (_updaterStore.UpdateData is null)
            return false;

        // A file passes if its SHA1 string equals any listed checksum, not one tied to that file;
        // string.Equals is ordinal, so letter case must match.
        foreach(var file in _updaterStore.UpdateData.GetFileCollection())
        {
            if (file.Checksum.Value.Equals(checksumString))
                return true;
        }
        return false;
    }

    public bool ValidateDownloadedFile()
    {
        // With no downloaded paths the loop does nothing and the result is true; the first missing
        // or mismatched file stops the check.
        foreach (var filePath in _updaterStore.DownloadedFilePaths)
        {
            if (!File.Exists(filePath))
            {
                OnInvalidData($"Couln't find {filePath}.");
                return false;
            }

            string checksumString = ValidationExtension.CalculateSHA1Checksum(filePath);

            if (!CompareChecksum(checksumString))
            {
                OnInvalidData("Downloaded file does not match required checksum.");
                return false;
            }

        }

        OnValidationSucceed("Downloaded files where successfull verified.");
        return true;
    }

}
