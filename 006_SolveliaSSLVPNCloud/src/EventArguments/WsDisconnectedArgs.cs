using System.Net.WebSockets;

namespace Solvelia.SSLVPN.Cloud.EventArguments;

/// <summary>
/// WsReceiveResult is the last receive result, or null when nothing was ever received; its
/// CloseStatus tells why the server closed.
/// </summary>
public class WsDisconnectedArgs : EventArgs
{
    public string Endpoint { get; }
    public WebSocketReceiveResult? WsReceiveResult { get; }
    public DateTime DisconnectedAt { get; }

    public WsDisconnectedArgs(string endpoint, WebSocketReceiveResult? wsReceiveResult, DateTime disconnectedAt)
    {
        Endpoint = endpoint;
        WsReceiveResult = wsReceiveResult;
        DisconnectedAt = disconnectedAt;
    }
}
