/*
 * A monitor started with a cancellation token that reports connectivity changes through
 * NetworkConnectivityChanged.
 */
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Enumerations;
using System;
using System.Threading;

namespace Solvelia.SSLVPN
{
    public interface INetworkMonitor : IDisposable
    {
        event Action<NetworkConnectivity> NetworkConnectivityChanged;

        void Start(CancellationToken token);
    }
}
