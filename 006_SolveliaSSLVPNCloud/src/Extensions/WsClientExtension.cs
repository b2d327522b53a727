using System.Net.WebSockets;
using Solvelia.SSLVPN.Cloud.ValueObjects;
using Solvelia.SSLVPN.Cloud.WebSockets;

namespace Solvelia.SSLVPN.Cloud.Extensions;

public static class WsClientExtension
{
    /// <summary>
    /// Turns a server url into a websocket uri: https becomes wss and http becomes ws; ws and wss
    /// stay as they are. Host, port and path are kept.
    /// </summary>
    public static Uri ConvertToWsUri(this string endpoint)
    {
        var uriBuilder = new UriBuilder(endpoint);

        uriBuilder.Scheme = uriBuilder.Scheme switch
        {
            "https" => "wss",
            "http" => "ws",
            _ => uriBuilder.Scheme
        };

        return uriBuilder.Uri;
    }

    /// <summary>
    /// Sets the product, version, architecture and machine id headers and the Authorization header
    /// ("Bearer" and the access token) that the cloud requires on connect.
    /// </summary>
    public static void AddRequiredHeaders(this ClientWebSocket clientWebSocket, WsHeaders wsHeaders, AccessToken token)
    {
        clientWebSocket.Options.SetRequestHeader(wsHeaders.Product.Item1, wsHeaders.Product.Item2);
        clientWebSocket.Options.SetRequestHeader(wsHeaders.Version.Item1, wsHeaders.Version.Item2);
        clientWebSocket.Options.SetRequestHeader(wsHeaders.Architecture.Item1, wsHeaders.Architecture.Item2);
        clientWebSocket.Options.SetRequestHeader(wsHeaders.MachineId.Item1, wsHeaders.MachineId.Item2);
        clientWebSocket.Options.SetRequestHeader(wsHeaders.Authorization, $"{token.Type} {token.RawToken}");
    }
}
