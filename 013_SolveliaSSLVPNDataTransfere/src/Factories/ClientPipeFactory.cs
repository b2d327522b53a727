/*
 * Creates the client ends of the async and protection named pipes; each name here must match the
 * one in ServerPipeFactory, since both ends meet by that exact name.
 */
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.DataTransfere.Communication;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.DataTransfere.Factories
{
    [SupportedOSPlatform("Windows")]
    public sealed class ClientPipeFactory
    {
        public static IAsyncClientPipe Create(ILoggerFactory loggerFactory) => new AsyncClientPipe(loggerFactory, @"\\.\pipe\SolveliaSslVpnAsyncPipe");
        public static IProtectionClientPipe CreateProtectionPipe(ILoggerFactory loggerFactory) => new ProtectionClientPipe(loggerFactory, @"\\.\pipe\SolveliaSslVpnProtectionPipe");
    }
}
