/*
 * Contract for an async pipe server. InitializeAsync takes the received-command handler and an
 * optional client check, and the events report a client connecting and disconnecting.
 */
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using System;
using System.IO.Pipes;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.DataTransfere.Communication;

public interface IAsyncServerPipe : IDataTransfere
{
    NamedPipeServerStream PipeStream { get; }
    event Action ClientConnected;
    event Action ClientDisconnected;

    ValueTask InitializeAsync(Func<DataTranfereCommand, ValueTask> dataReceivedCallback, Func<bool>? clientValidationCallback);
    /// <summary>  
    /// Writes asynchronously data to the pipe.  
    /// </summary>
    ValueTask SendAsync(DataTranfereCommand dataTranfereCommand);
}
