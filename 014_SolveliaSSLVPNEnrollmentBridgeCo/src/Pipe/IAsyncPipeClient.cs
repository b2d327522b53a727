/*
 * Declares the async pipe client contract: start and stop, a connection flag, sending a
 * DataTransferCommand, and events for connect, disconnect, received data and failed reconnects.
 * PipeHandler works against the concrete AsyncPipeClient, which it uses through these members plus
 * StartReceivingMessages.
 */
using System;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Extensions;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Enums;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.EventArguments;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Models;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Pipe;

public interface IAsyncPipeClient
{
    // ----- EVENTS -----
    event EventHandler<EventArgs>? ConnectedEvent;
    event EventHandler<EventArgs>? DisconnectedEvent;
    event EventHandler<AsyncPipeDataReceivedEventArgs>? DataReceivedEvent;
    event EventHandler<EventArgs>? ReconnectFailedEvent;

    bool IsConnected { get; }

    // ----- METHODS -----
    void Start();
    void Stop();
    /// <summary>
    /// Takes the same DataTransferCommand shape that PipeHandler.ConvertCommand builds.
    /// </summary>
    Task SendData(DataTransferCommand command);
}
