/*
 * Installer contract: one async call runs the installer, and events report start, numeric
 * progress, completion and failure.
 */
using System;
using System.Threading.Tasks;

namespace Solvelia.AutoUpdater.Core.Services.Installation
{
    public interface IInstallationService
    {
        event Action InstallerStartedEvent;
        event Action<double> InstallerProgressEvent;
        event Action InstallerCompletedEvent;
        event Action InstallerFailedEvent;

        Task ExecuteInstallerAsync();
    }
}
