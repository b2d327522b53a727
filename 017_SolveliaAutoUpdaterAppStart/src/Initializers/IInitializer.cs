/*
 * Contract for a startup routine that App resolves, runs once after the host is built, and
 * disposes on exit.
 */
namespace Solvelia.AutoUpdater.AppStart.Initializers
{
    internal interface IInitializer : IDisposable
    {
        void Initialize();
    }
}
