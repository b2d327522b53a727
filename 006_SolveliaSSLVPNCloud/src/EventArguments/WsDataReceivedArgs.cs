using System.Net.WebSockets;
using System.Text;

namespace Solvelia.SSLVPN.Cloud.EventArguments;

/// <summary>
/// Data is the client's reused buffer holding one whole message; copy it to keep it.
/// </summary>
public class WsDataReceivedArgs : EventArgs
{
    public WebSocketReceiveResult WsReceiveResult { get; }
    public StringBuilder Data { get; }

    public WsDataReceivedArgs(WebSocketReceiveResult wsReceiveResult, StringBuilder data)
    {
        WsReceiveResult = wsReceiveResult;
        Data = data;
    }
}
