using Solvelia.SSLVPN.Commands;

namespace Solvelia.SSLVPN.Core;

/// <summary>
/// The client end of the synchronous protection pipe to the service: each command waits for its
/// answer.
/// </summary>
public interface IProtectionPipeHandler
{
    public bool IsConnected { get; }

    public void Start(bool isPublish);
    public void Stop();
    public T SendPipeCommand<T>(CommandTypes commandType, PayloadTypes payloadType, object payloadData);
    public T SendDataCommand<T>(CommandTypes commandType, PayloadTypes payloadType, T payloadData) where T : IBinarySerializable, IDisposable, new();
}
