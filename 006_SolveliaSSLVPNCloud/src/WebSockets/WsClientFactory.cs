/*
 * Creates websocket clients, exposing the internal WsClient only through IWsClient.
 */
namespace Solvelia.SSLVPN.Cloud.WebSockets
{
    public abstract class WsClientFactory
    {
        public static IWsClient CreateWsClient(string endpoint)
        {
            return new WsClient(endpoint);
        }
    }
}
