/*
 * Top-level updater contract: CheckForUpdatesAsync and ExecuteUpdateAsync drive the work, while
 * events and the read-only status, version, message and changelog properties expose the outcome to
 * the caller. OpenChanglogUrl takes the changelog address as an argument rather than reading the
 * property.
 */
using Solvelia.AutoUpdater.Core.Common;
using Solvelia.AutoUpdater.Core.Models;
using Solvelia.AutoUpdater.Core.Services.Installation;
using System;
using System.Threading.Tasks;

namespace Solvelia.AutoUpdater.Core.Services
{
    public interface IUpdateService
    {
        event Action UpdateAvaliableEvent;
        event Action UpdateErrorEvent;
        event Action UpdateSuccessEvent;
        event Action<double> UpdateProgressEvent;
        UpdateData? UpdateData { get; }

        string? UpdateVersion { get; }

        UpdaterStatus CurrentUpdaterStatus { get; }

        string? LastMessage { get; }
        string? ChanglogUrl { get; }

        Task CheckForUpdatesAsync();

        Task ExecuteUpdateAsync();

        Task OpenChanglogUrl(string changelogUrl);
    }
}
