/*
 * Maps a numeric selector to a connector instance and lists the same six connector types in the
 * same order.
 */
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Workaround
{
    [SupportedOSPlatform("Windows")]
    public sealed class ConnectorFactory
    {
        /// <summary>
        /// Numbers 0 to 4 pick the numbered connectors and 5 the Wireguard one, so 3 yields
        /// VpnConnector3 while 6 or -1 yields null; callers must check the result before use.
        /// </summary>
        public static IConnector? CreateConnectorInstance(int number, Models.Connection connection, Action<Solvelia.SSLVPN.EventArguments.LoggingArgs> action, bool isPortable = false) => number switch
        {
            0 => new VpnConnectors.VpnConnector0(connection, action, isPortable),
            1 => new VpnConnectors.VpnConnector1(connection, action, isPortable),
            2 => new VpnConnectors.VpnConnector2(connection, action, isPortable),
            3 => new VpnConnectors.VpnConnector3(connection, action, isPortable),
            4 => new VpnConnectors.VpnConnector4(connection, action, isPortable),
            5 => new VpnConnectors.WireguardVpnConnector(connection, action, isPortable),
            _ => null,
        };

        /// <summary>
        /// The array order matches the selector values, so index i here is the type that
        /// CreateConnectorInstance builds for number i.
        /// </summary>
        public static Type[] GetTypes() =>
        [
            typeof(VpnConnectors.VpnConnector0),
            typeof(VpnConnectors.VpnConnector1),
            typeof(VpnConnectors.VpnConnector2),
            typeof(VpnConnectors.VpnConnector3),
            typeof(VpnConnectors.VpnConnector4),
            typeof(VpnConnectors.WireguardVpnConnector),
        ];
    }
}
