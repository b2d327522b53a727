/*
 * Contract for a blocking request-reply client; Send writes a command and returns the reply, or
 * null.
 */
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using System;
using System.IO.Pipes;

namespace Solvelia.SSLVPN.DataTransfere.Communication;

public interface IProtectionClientPipe : IDataTransfere
{
    NamedPipeClientStream PipeStream { get; }

    event Action Connected;
    event Action Disconnected;

    void Initialize(Func<bool>? validationCallback);
    DataTranfereCommand? Send(DataTranfereCommand dataTranfereCommand);
}
