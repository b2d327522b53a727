using Solvelia.SSLVPN.Commands;

namespace Solvelia.SSLVPN.Core;

/// <summary>
/// The client end of the asynchronous pipe to the service.
/// </summary>
public interface IAsyncPipeHandler
{
    public event EventHandler<EventArgs>? ConnectedEvent;
    public event EventHandler<EventArgs>? DisconnectedEvent;
    public event EventHandler<EventArgs>? ReconnectFailedEvent;

    public bool IsConnected { get; }

    public void Start(bool isPublish);
    public void Stop();
    public Task SendDataCommand<T>(CommandTypes commandType, PayloadTypes payloadType, T payloadData) where T : IBinarySerializable, IDisposable, new();
    public Task SendPipeCommand(CommandTypes commandType, PayloadTypes payloadType, object payloadData);
}
