/*
 * Startup routine contract: run once asynchronously, then Dispose to release it.
 */
namespace Solvelia.SSLVPN.AppStart.Initializers
{
    public interface IInitializer
    {
        Task InitializeAsync();
        void Dispose();
    }
}
