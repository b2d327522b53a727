/*
 * Shared base for the managers. It holds the ServiceStore and exposes the client connection state,
 * update data and system context, each read from the store on every access, plus the 10-second
 * timeout used by the timers.
 */
using Solvelia.SSLVPN.DTOs.Update;
using Solvelia.SSLVPN.Worker.Aggregates;
using Solvelia.SSLVPN.Worker.Stores;

namespace Solvelia.SSLVPN.Worker.Managers;

[System.Runtime.Versioning.SupportedOSPlatform("Windows")]
internal abstract class ManagerBase
{
    private readonly ServiceStore _serviceStore;

    protected const int TIMEOUT_IN_SECONDS = 10;

    protected bool ClientIsConnected => _serviceStore.ClientIsConnected;
    protected UpdateOutputDTO UpdateData => _serviceStore.UpdateData;
    protected SystemContext SystemInformation => _serviceStore.SystemInformation;

    protected ManagerBase(ServiceStore serviceStore)
    {
        _serviceStore = serviceStore;
    }
}
