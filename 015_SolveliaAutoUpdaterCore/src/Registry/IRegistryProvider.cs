/*
 * Contract for preparing registry access and writing update data as JSON, with errors passed to a
 * callback.
 */
using System;

namespace Solvelia.AutoUpdater.Core.Registry
{
    public interface IRegistryProvider
    {
        void Initialize();
        void WriteUpdateData(string jsonString, Action<Exception> exceptionCallback);
    }
}
