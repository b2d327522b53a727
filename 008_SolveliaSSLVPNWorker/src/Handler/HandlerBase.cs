/*
 * Gives Windows handlers shared access to service and connection state held in two stores, plus a
 * single one-shot timer. Derived classes read settings, the client process, log data and
 * connection lists through protected properties that go to the stores on every read.
 * StartTimeouter arms a timer that fires once after one minute, and DisposeTimeouter must run
 * before another timer can be started.
 */
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Models.Settings;
using Solvelia.SSLVPN.Worker.Stores;
using System.Diagnostics;
using System.Runtime.Versioning;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Worker.Handler;

[SupportedOSPlatform("Windows")]
internal class HandlerBase
{
    private readonly ServiceStore _serviceStore;
    private readonly ConnectionStore _connectionStore;

    protected SystemSettings Settings => _serviceStore.SystemSettings;
    protected string ActiveUser => _serviceStore.ActiveUser;
    protected bool ClientIsConnected => _serviceStore.ClientIsConnected;
    protected Process? ClientProcess => _serviceStore.ClientProcess;
    protected LogDTO LastLogDataDTO => _serviceStore.LastLogData;
    protected NetworkConnectivity InternetConnectivity => _serviceStore.InternetConnectivity;
    protected List<LogDTO> LogDataDTOs => _serviceStore.LogDataDTOList;
    protected List<LogDTO> UnsavedLogData => _serviceStore.UnsavedLogDataList;
    protected IEnumerable<Connection> Connections => _connectionStore.ConnectionList;
    protected IEnumerable<IConnector> Connectors => _connectionStore.ConnectorList;
    /// <summary>
    /// Calls the store method on each access instead of keeping a list.
    /// </summary>
    protected IEnumerable<Connection> SystemConnections => _connectionStore.GetSystemConnections();
    private Timer? _timeouter;
    /// <summary>
    /// Set by StartTimeouter and cleared only by DisposeTimeouter, so a fired timer still blocks a
    /// new start.
    /// </summary>
    private bool _timeouterIsRunning;

    public HandlerBase(ServiceStore serviceStore, ConnectionStore connectionStore)
    {
        _serviceStore = serviceStore;
        _connectionStore = connectionStore;
    }

    protected void StartTimeouter(Action<object?>? timerCallback, Action<Exception>? exctionCallback)
    {
        try
        {
            if (_timeouterIsRunning)
                return;

            _timeouter = new Timer((state) => 
            { 
                timerCallback?.Invoke(state); 
            }, null, TimeSpan.FromMinutes(1), TimeSpan.FromMilliseconds(-1));
            _timeouterIsRunning = true;
        }
        catch (Exception ex)
        {
            // An error while creating the timer goes to this callback and is ignored when the
            // callback is null.
            exctionCallback?.Invoke(ex);
        }
    }

    protected void DisposeTimeouter()
    {
        if(_timeouter is not null)
        {
            _timeouter?.Dispose();
            _timeouter = null;
        }
        _timeouterIsRunning = false;
    }
}
