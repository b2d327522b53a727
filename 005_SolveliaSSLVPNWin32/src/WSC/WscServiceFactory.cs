/*
 * Creates a WscService, taking the callback action and cancellation token directly from the
 * caller.
 */
using System;
using System.Threading;

namespace Solvelia.SSLVPN.Win32.WSC;

[System.Runtime.Versioning.SupportedOSPlatform("Windows")]
public static class WscServiceFactory
{
    public static IWscService Create(Action securityChangedAction, CancellationToken token) => new WscService(securityChangedAction, token);
}
