/*
 * Creates the server ends of the named pipes. The async and protection names match those in
 * ClientPipeFactory. The enrollment pipe is another AsyncServerPipe, returned through its
 * enrollment interface and listening under a third name.
 */
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.DataTransfere.Communication;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.DataTransfere.Factories
{
    [SupportedOSPlatform("Windows")]
    public sealed class ServerPipeFactory
    {
        public static IAsyncServerPipe Create(ILoggerFactory loggerFactory) => new AsyncServerPipe(loggerFactory, @"\\.\pipe\SolveliaSslVpnAsyncPipe");
        public static IProtectionServerPipe CreateProtectionPipe(ILoggerFactory loggerFactory) => new ProtectionServerPipe(loggerFactory, @"\\.\pipe\SolveliaSslVpnProtectionPipe");
        public static IEnrollmentServicePipe CreateEnrollmentPipe(ILoggerFactory loggerFactory) => new AsyncServerPipe(loggerFactory, @"\\.\pipe\SolveliaSslVpnEnrollmentPipe");
    }
}
