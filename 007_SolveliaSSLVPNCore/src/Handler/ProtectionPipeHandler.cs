/*
 * Manages a protection client pipe: it starts the pipe, tracks whether a connection is
 * established, restarts after failures, and sends commands as JSON or raw binary data. A Connected
 * event marks the pipe verified. Disconnected and StartFailed both clear that mark and schedule a
 * restart one second later. When the retry budget is used up, NotRespondingEvent is raised
 * instead. Both send methods return default while the pipe is not verified, so Start must run
 * before any command can succeed.
 */
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DataTransfere.Enumerations;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Verification;

namespace Solvelia.SSLVPN.Core.Handler;

internal class ProtectionPipeHandler : IProtectionPipeHandler
{
    #region Declaration

    /// <summary>
    /// The counter drops by one per scheduled restart. After 15 restarts, the 16th failure raises
    /// NotRespondingEvent and no further restart is scheduled.
    /// </summary>
    private const int MAX_RECONNECT_TRIES = 15;

    private readonly ILogger _eventLogger;
    private readonly IProtectionClientPipe _protectionClientPipe;

    /// <summary>
    /// Set by Connected and cleared by Disconnected or StartFailed. It gates both SendPipeCommand
    /// and SendDataCommand.
    /// </summary>
    private bool _isVeryfied;
    private int _reconnectTries = MAX_RECONNECT_TRIES;

    public bool IsConnected => _protectionClientPipe.IsConnected;
    public event Action<ErrorCode, string[]> NotRespondingEvent;

    #endregion Declaration

    #region Constructor

    public ProtectionPipeHandler(ILoggerFactory loggerFactory, IProtectionClientPipe protectionClientPipe)
    {
        _protectionClientPipe = protectionClientPipe;
        _eventLogger = loggerFactory.CreateLogger<ProtectionPipeHandler>();
    }

    #endregion Constructor

    #region Methods

    #region Events

    private void RegisterEvents()
    {
        _protectionClientPipe.Connected += OnProtectionClientPipeConnected;
        _protectionClientPipe.Disconnected += OnProtectionClientPipeDisconnected;
        _protectionClientPipe.StartFailed += OnProtectionServerPipeStartFailed;
    }

    private void UnregisterEvents()
    {
        _protectionClientPipe.Connected -= OnProtectionClientPipeConnected;
        _protectionClientPipe.Disconnected -= OnProtectionClientPipeDisconnected;
        _protectionClientPipe.StartFailed -= OnProtectionServerPipeStartFailed;
    }

    private void OnProtectionClientPipeConnected()
    {
        _isVeryfied = true;
    }

    private void OnProtectionClientPipeDisconnected()
    {
        // A disconnect goes through the same path as a failed start, so it uses up the same retry
        // budget.
        OnProtectionServerPipeStartFailed();
    }

    private void OnProtectionServerPipeStartFailed()
    {
        _isVeryfied = false;

        if (_reconnectTries == 0)
        {
            _eventLogger.LogError("Maximum reconnect attempts reached");
            NotRespondingEvent?.Invoke(ErrorCode.PIPE_NOT_RESPONDING, Array.Empty<string>());
            return;
        }

        _reconnectTries--;

        // The restart runs on the thread pool, so the pipe's event callback returns at once. The
        // blocking Wait holds that pool thread for the one-second delay.
        Task.Run(() =>
        {
            Task.Delay(1000).Wait();
            RestartPipe();
        });
    }

    #endregion Events

    public void RestartPipe()
    {
        _protectionClientPipe.Stop();
        _protectionClientPipe.Start();
    }

    /// <summary>
    /// Serializes the command to JSON, sends it, and decodes the reply. A null reply or null Data
    /// yields null.
    /// </summary>
    private PipeCommand SendPipeCommandData(PipeCommand pipeCommand)
    {
        var dataTranfereCommand = new DataTranfereCommand
        {
            DataTypes = DataTypes.JsonData,
            Data = SendHandler.Handle(pipeCommand)
        };

        var receiveData = _protectionClientPipe.Send(dataTranfereCommand);

        if (receiveData?.Data == null)
        {
            return null;
        }

        return ReceiveHandler.Handle<PipeCommand>(receiveData.Data);
    }

    private bool VerifyServerProcess()
    {
        try
        {
           // Exceptions are caught so that a verification error counts as a rejected server rather
           // than propagating into the pipe.
           return VerificationFactory.CreateVerification(_eventLogger).VerifyElevatedProcess(_protectionClientPipe.PipeStream);
        }
        catch (Exception exception)
        {
            _eventLogger.LogError(13003, "Failed validate service, exception: '{ex}:", exception.Message);
            return false;
        }
    }

    public void Start(bool isPublish)
    {
        if (isPublish)
        {
            // In publish mode, Initialize receives the verification callback; otherwise null is
            // passed instead.
            _protectionClientPipe.Initialize(VerifyServerProcess);
        }
        else
        {
            _protectionClientPipe.Initialize(null);
        }

        // Handlers are subscribed before Start so that a Connected or StartFailed raised during
        // startup is seen. Stop unsubscribes first, so events raised while stopping don't reach
        // the retry handlers.
        RegisterEvents();
        _protectionClientPipe.Start();
    }

    public void Stop()
    {
        UnregisterEvents();
        _protectionClientPipe.Stop();
    }

    public T SendPipeCommand<T>(CommandTypes commandType, PayloadTypes payloadType, object payloadData)
    {
        if (!_isVeryfied)
        {
            _eventLogger.LogWarning("Failed send data, service is not connected/veryfied");
            return default;
        }

        var pipeCommand = new PipeCommand(commandType, payloadType, payloadData);

        var receivedPipeCommand = SendPipeCommandData(pipeCommand);

        if (receivedPipeCommand is null)
        {
            _eventLogger.LogWarning("Response command is (null)");
            return default;
        }

        // The cast assumes the reply's DataObject is a Payload<object>. Any other type throws
        // InvalidCastException, which is not caught here.
        var payload = (PipeCommand.Payload<object>)receivedPipeCommand.DataObject;
        var data = payload.Data;

        return ReceiveHandler.Handle<T>(data);
    }

    public T SendDataCommand<T>(CommandTypes commandType, PayloadTypes payloadType, T payloadData) where T : IBinarySerializable, IDisposable, new()
    {
        if (!_isVeryfied)
        {
            _eventLogger.LogWarning("Failed send data, service is not connected/veryfied");
            return default;
        }

        // Raw binary path: the payload is serialized by DataCommandFactory instead of as JSON.
        var dataTranfereCommand = new DataTranfereCommand
        {
            DataTypes = DataTypes.RawData,
            Data = DataCommandFactory.CreateSendCommand(commandType, payloadType, payloadData)
        };

        var receivedData = _protectionClientPipe.Send(dataTranfereCommand);

        if (receivedData is null)
        {
            _eventLogger.LogWarning("Response command is (null)");
            return default;
        }

        try
        {
            return DataCommandFactory.CreateReceiveCommand<T>(receivedData.Data).DataObject;
        }
        catch (Exception ex)
        {
            _eventLogger.LogWarning("Failed send command, excpetion: '{ex}'", ex.Message);
            return default;
        }
        finally
        {
            // Both commands are disposed whether the decode succeeds or throws.
            dataTranfereCommand?.Dispose();
            receivedData?.Dispose();
        }
    }

    #endregion Methods
}
