/*
 * Internal version contract: fetches the offered update version, which may be null, compares a
 * version, and raises events for up-to-date and error outcomes.
 */
using System;

namespace Solvelia.AutoUpdater.Core.Services.Versions
{
    internal interface IVersionService
    {
        event Action UpToDateEvent;
        event Action VersionCheckErrorEvent;

        bool CompareVersions(Version version);

        Task<Version?> GetUpdateVersionAsync();

    }

}
