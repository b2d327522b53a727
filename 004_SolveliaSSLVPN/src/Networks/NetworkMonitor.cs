/*
 * Polls the machine's physical network adapters on a background thread. After each check it raises
 * NetworkConnectivityChanged with Connected, Disconnected or Unknown, with about five seconds
 * between checks. Start binds the cancellation token and starts the thread; the loop ends when the
 * token is cancelled, and Dispose interrupts the thread.
 */
using System.Net.NetworkInformation;
using System.Runtime.Versioning;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Networks;

[SupportedOSPlatform("Windows")]
internal class NetworkMonitor : INetworkMonitor, IDisposable
{
    private readonly ILogger _logger;
    private readonly Thread _monitorThread;
    private CancellationToken _token;
    private bool _isRunning;

    public event Action<NetworkConnectivity>? NetworkConnectivityChanged;

    public NetworkMonitor(
        ILoggerFactory loggerFactory)
    {
        _logger = loggerFactory.CreateLogger("[NetworkMonitor]");

        // A background thread does not keep the process alive. The Thread object is created once
        // here, and a Thread can only be started once.
        _monitorThread = new Thread(NetworkConnectivityStart)
        {
            IsBackground = true
        };
    }

    /// <summary>
    /// Counts an adapter only if it is Ethernet or Wi-Fi, its description lacks "virtual" and "wsl"
    /// in any case, it is Up, and it has received at least one byte. Any exception counts as
    /// disconnected.
    /// </summary>
    private bool CheckInterfaceOerationalStatus()
    {
        try
        {
            var netInterfaces = NetworkInterface.GetAllNetworkInterfaces()
                .Where(item => item.NetworkInterfaceType is
                    NetworkInterfaceType.Ethernet or
                    NetworkInterfaceType.Wireless80211 &&
                    !item.Description.Contains("virtual", StringComparison.CurrentCultureIgnoreCase) &&
                    !item.Description.Contains("wsl", StringComparison.CurrentCultureIgnoreCase))
                .Where(item => item.OperationalStatus == OperationalStatus.Up)
                .Select(item => item)
                .ToList();

            return netInterfaces.Any(item => item.GetIPStatistics().BytesReceived > 0);
        }
        catch (Exception e)
        {
            _logger.LogWarning("Something went wrong, exception: '{ex}'", e.Message);
            return false;
        }
    }

    private void CheckConnectivity()
    {
        try
        {
            bool hasActiveInterface = CheckInterfaceOerationalStatus();
            // Raised on every poll, not only when the state changes.
            NetworkConnectivityChanged?.Invoke(hasActiveInterface
                ? NetworkConnectivity.Connected
                : NetworkConnectivity.Disconnected);
        }
        catch (Exception e)
        {
            _logger.LogWarning("Something went wrong, exception: '{ex}'", e.Message);
            NetworkConnectivityChanged?.Invoke(NetworkConnectivity.Unknown);
        }
    }

    private void CheckNetworkConnectivity()
    {
        while (!_token.IsCancellationRequested)
        {
            CheckConnectivity();
            // Sleeps in 50 slices of 100 ms, about five seconds in all, so a cancellation is
            // noticed within about 100 ms.
            for (var i = 0; i < 50 && !_token.IsCancellationRequested; i++)
            {
                Thread.Sleep(100);
            }
        }

        _logger.LogInformation("Successfully stopped network monitor");
    }

    private void NetworkConnectivityStart()
    {
        try
        {
            CheckNetworkConnectivity();
        }
        catch (Exception e)
        {
            _logger.LogWarning("Network monitor stopped with error, exception: '{ex}'", e.Message);
        }
    }

    public void Start(CancellationToken token)
    {
        if (_isRunning)
        {
            _logger?.LogWarning("Monitoring is already running");
            return;
        }

        _isRunning = true;
        _token = token;
        _monitorThread.Start();
    }

    public void Dispose()
    {
        if (!_isRunning)
        {
            return;
        }

        // Interrupt makes a sleeping thread throw ThreadInterruptedException, which
        // NetworkConnectivityStart catches and logs as a warning.
        _monitorThread.Interrupt();
        _isRunning = false;
        _logger?.LogInformation("NetworkMonitor stopped");
    }
}
