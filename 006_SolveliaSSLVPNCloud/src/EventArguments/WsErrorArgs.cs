namespace Solvelia.SSLVPN.Cloud.EventArguments;

public class WsErrorArgs : EventArgs
{
    public string Endpoint { get; }
    public Exception Exception { get; }

    public WsErrorArgs(string endpoint, Exception exception)
    {
        Endpoint = endpoint;
        Exception = exception;
    }
}
