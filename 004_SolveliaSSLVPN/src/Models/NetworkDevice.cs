using System.Net.NetworkInformation;
using Solvelia.SSLVPN.Structs;

namespace Solvelia.SSLVPN.Models;

/// <summary>
/// The network adapter of a connected VPN: its addresses from the library's VpnInfo, and, once
/// Windows shows the interface, its DNS suffix and traffic counters, refreshed every second.
/// </summary>
public class NetworkDevice : IAsyncDisposable
{
    private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(1);

    private CancellationTokenSource? _cancellation;
    private Task? _polling;

    /// <summary>
    /// Raised once with the device name when the interface has been found.
    /// </summary>
    public event Action<string>? InterfaceSetEvent;

    public string DeviceName { get; private set; } = string.Empty;
    public string IPv4 { get; private set; } = string.Empty;
    public string IPv6 { get; private set; } = string.Empty;
    public int WintunVersion { get; private set; }

    /// <summary>
    /// Null until the interface has been found.
    /// </summary>
    public NetworkInterface? Interface { get; private set; }

    public string DnsSuffix { get; private set; } = string.Empty;
    public long BytesSent { get; private set; }
    public long BytesReceived { get; private set; }

    /// <summary>
    /// Takes the adapter data and starts watching the interface until <see cref="DisposeAsync"/>;
    /// <paramref name="changed"/> is called after every refresh.
    /// </summary>
    public Task InitializeAsync(VpnInfo vpnInfo, Func<Task> changed)
    {
        DeviceName = vpnInfo.DevName ?? string.Empty;
        IPv4 = vpnInfo.Ipv4 ?? string.Empty;
        IPv6 = vpnInfo.Ipv6 ?? string.Empty;
        WintunVersion = vpnInfo.WintunVersion;

        _cancellation?.Cancel();
        _cancellation = new CancellationTokenSource();
        _polling = PollAsync(vpnInfo.IfIndex, changed, _cancellation.Token);
        return Task.CompletedTask;
    }

    private async Task PollAsync(int ifIndex, Func<Task> changed, CancellationToken token)
    {
        try
        {
            while (!token.IsCancellationRequested)
            {
                await Task.Delay(PollInterval, token);

                if (Interface == null)
                {
                    Interface = FindInterface(ifIndex);
                    if (Interface != null)
                    {
                        DnsSuffix = Interface.GetIPProperties().DnsSuffix;
                        InterfaceSetEvent?.Invoke(DeviceName);
                    }
                }

                if (Interface != null)
                {
                    var statistics = Interface.GetIPStatistics();
                    BytesSent = statistics.BytesSent;
                    BytesReceived = statistics.BytesReceived;
                }

                await changed();
            }
        }
        catch (OperationCanceledException)
        {
            // Disposed.
        }
    }

    /// <summary>
    /// By device name, else by the interface index the library reported.
    /// </summary>
    private NetworkInterface? FindInterface(int ifIndex)
    {
        var interfaces = NetworkInterface.GetAllNetworkInterfaces();
        return interfaces.FirstOrDefault(networkInterface => networkInterface.Name == DeviceName)
            ?? interfaces.FirstOrDefault(networkInterface =>
                networkInterface.Supports(NetworkInterfaceComponent.IPv4) && networkInterface.GetIPProperties().GetIPv4Properties()?.Index == ifIndex);
    }

    /// <summary>
    /// Stops watching; the last values stay readable.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        _cancellation?.Cancel();
        if (_polling != null)
        {
            await _polling;
        }
        _cancellation?.Dispose();
        _cancellation = null;
        _polling = null;
        GC.SuppressFinalize(this);
    }
}
