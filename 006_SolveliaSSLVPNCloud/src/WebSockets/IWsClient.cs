/*
 * WebSocket client contract that raises events on connect, disconnect, data received and error. It
 * exposes the socket state, connects with headers and an access token, sends text, closes, and is
 * disposed asynchronously.
 */
using System;
using System.Net.WebSockets;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Cloud.EventArguments;
using Solvelia.SSLVPN.Cloud.ValueObjects;

namespace Solvelia.SSLVPN.Cloud.WebSockets;

public interface IWsClient
{
    event EventHandler<WsConnectedArgs> WsConnectedEvent;
    event EventHandler<WsDisconnectedArgs> WsDisconnectedEvent;
    event EventHandler<WsDataReceivedArgs> WsDataReceivedEvent;
    event EventHandler<WsErrorArgs> WsErrorEvent;

    WebSocketState WsState { get; }

    Task ConnectAsync(WsHeaders wsHeaders, AccessToken token, Action<string> msgCallback);

    /// <summary>
    /// The callback defaults to null, so callers may close without passing one.
    /// </summary>
    Task CloseAsync(Action<string> msgCallback = null);

    Task SendAsync(string message);

    ValueTask DisposeAsync();
}
