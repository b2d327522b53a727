using Microsoft.Extensions.Hosting;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Win32.WSC;
using Solvelia.SSLVPN.Worker.Local;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.BackgroundServices;

/// <summary>
/// Watches network connectivity and the Windows Security Center and hands their changes to the
/// service store, which tells the client and the cloud.
/// </summary>
[SupportedOSPlatform("Windows")]
internal class MonitoringService : BackgroundService
{
    private readonly INetworkMonitor _networkMonitor;
    private readonly ServiceStore _serviceStore;
    private readonly IServiceLogger _logger;
    private IWscService? _wscService;

    public MonitoringService(INetworkMonitor networkMonitor, ServiceStore serviceStore, IServiceLogger logger)
    {
        _networkMonitor = networkMonitor;
        _serviceStore = serviceStore;
        _logger = logger;
    }

    private void OnNetworkConnectivityChanged(NetworkConnectivity networkConnectivity)
    {
        _serviceStore.SetInternetStatus(networkConnectivity);
    }

    private void OnSecurityChanged()
    {
        _serviceStore.SetChangedWscValue(SystemInformationProvider.ReadWsc());
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _networkMonitor.NetworkConnectivityChanged += OnNetworkConnectivityChanged;
        _networkMonitor.Start(stoppingToken);

        try
        {
            _wscService = WscServiceFactory.Create(OnSecurityChanged, stoppingToken);
            _wscService.UACChanged += OnSecurityChanged;
            _wscService.RegisterCallback();
            // UAC changes are watched by the service class itself, not through the interface.
            (_wscService as WscService)?.RegisterUACChanges();
        }
        catch (Exception ex)
        {
            await _logger.LogWarning($"Failed watching security center, exception: '{ex.Message}'");
        }
    }

    public override async Task StopAsync(CancellationToken cancellationToken)
    {
        _networkMonitor.NetworkConnectivityChanged -= OnNetworkConnectivityChanged;
        if (_wscService is not null)
        {
            _wscService.UACChanged -= OnSecurityChanged;
            try
            {
                _wscService.UnregisterCallback();
            }
            catch (Exception ex)
            {
                await _logger.LogWarning($"Failed unregister security center callback, exception: '{ex.Message}'");
            }
            _wscService.Dispose();
        }
        _networkMonitor.Dispose();

        await base.StopAsync(cancellationToken);
    }
}
