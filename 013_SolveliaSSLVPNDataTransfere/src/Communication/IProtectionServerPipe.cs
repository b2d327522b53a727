/*
 * Contract for a blocking server endpoint whose handler gets each decoded command synchronously
 * and whose Send writes one command to the client.
 */
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using System;
using System.IO.Pipes;

namespace Solvelia.SSLVPN.DataTransfere.Communication;

public interface IProtectionServerPipe : IDataTransfere
{
    NamedPipeServerStream PipeStream { get; }
    event Action ClientConnected;
    event Action ClientDisconnected;

    void Initialize(Action<DataTranfereCommand> dataReceivedCallback, Func<bool>? clientValidationCallback);
    void Send(DataTranfereCommand dataTranfereCommand);
}
