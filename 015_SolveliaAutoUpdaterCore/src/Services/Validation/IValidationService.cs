/*
 * A single check that reports, as a boolean, whether the downloaded file is valid.
 */
namespace Solvelia.AutoUpdater.Core.Services.Validation
{
    public interface IValidationService
    {
        public bool ValidateDownloadedFile();
    }
}
