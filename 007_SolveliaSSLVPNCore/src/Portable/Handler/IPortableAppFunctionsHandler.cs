/*
 * Declares app-level operations for the portable database (initialize, close, file check) and a
 * network monitor that reports connectivity changes through InternetConnectivityChanged.
 */
using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Core.Portable.Handler;

public interface IPortableAppFunctionsHandler
{
    public event Action<NetworkConnectivity> InternetConnectivityChanged;

    public ValueTask InitializeDbAsync();
    public ValueTask CloseDbAsync();
    public bool DbFileExists();
    
    public Task StartNetworkMonitorAsync();
    public Task StopNetworkMonitorAsync();
}
