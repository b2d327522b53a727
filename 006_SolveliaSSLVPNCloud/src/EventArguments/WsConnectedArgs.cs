namespace Solvelia.SSLVPN.Cloud.EventArguments;

public class WsConnectedArgs : EventArgs
{
    public string Endpoint { get; }
    public DateTime ConnectedAt { get; }

    public WsConnectedArgs(string endpoint, DateTime connectedAt)
    {
        Endpoint = endpoint;
        ConnectedAt = connectedAt;
    }
}
