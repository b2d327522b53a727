/*
 * Contract for an async pipe client. Initialize supplies the received-command handler and an
 * optional validation check, the events report link changes, and SendAsync writes one command.
 */
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using System;
using System.IO.Pipes;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.DataTransfere.Communication;

public interface IAsyncClientPipe : IDataTransfere
{
    NamedPipeClientStream PipeStream { get; }

    event Action Connected;
    event Action? Disconnected;

    void Initialize(Func<DataTranfereCommand, ValueTask> dataReceivedCallback, Func<bool>? validationCallback);
    /// <summary>  
    /// Writes asynchronously data to the pipe.  
    /// </summary> 
    ValueTask SendAsync(DataTranfereCommand dataTranfereCommand);
}
