/*
 * Runs a Windows named-pipe server that receives an enrollment profile, checks the connecting
 * client process, and passes the received text to the cloud handler. It reports the cloud store's
 * profile-changed and apply-failed events back over the same pipe as an enrollment status.
 * StartPipeAsync must run first: it sets the receive callback, subscribes to pipe and store
 * events, then starts listening. After a disconnect the pipe is stopped and started again, and a
 * failed start arms a timed restart, limited by a counter that each connection refills. The
 * _isRestarting flag keeps one restart from entering another.
 */
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DataTransfere.Enumerations;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Enumerations.Cloud;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Utilities;
using Solvelia.SSLVPN.Verification;
using Solvelia.SSLVPN.Worker.Stores;
using Solvelia.SSLVPN.Worker.Utils;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Handler;

[SupportedOSPlatform("Windows")]
internal class EnrollmentPipeHandler
{
    /// <summary>
    /// Timed restarts allowed after start failures before giving up; every client connection resets
    /// the counter to this.
    /// </summary>
    private const int MAX_RESTART_TRIES = 5;

    private readonly ILogger _eventLogger;
    private readonly IEnrollmentServicePipe _enrollmentServerPipe;
    private readonly DelayedTimer _restartTimer;
    private readonly CloudStore _cloudStore;
    private readonly CloudHandler _cloudHandler;

    // restarting pipe
    private bool _isRestarting;
    /// <summary>
    /// RestartServerPipeAsync decrements this. Starting at 5, it performs five restarts (5→0), and
    /// the next timer call only logs an error.
    /// </summary>
    private int _restartCount = MAX_RESTART_TRIES;

    public EnrollmentPipeHandler(ILoggerFactory loggerFactory, IEnrollmentServicePipe enrollmentServerPipe, CloudStore cloudStore, CloudHandler cloudHandler)
    {
        _eventLogger = loggerFactory.CreateLogger("[Service]");
        _enrollmentServerPipe = enrollmentServerPipe;
        _cloudStore = cloudStore;
        _cloudHandler = cloudHandler;
        // The timer runs RestartServerPipeAsync; only OnEnrollmentPipeStartFailed arms it.
        _restartTimer = new DelayedTimer(async () => await RestartServerPipeAsync());
    }

    private void RegisterEvents()
    {
        _enrollmentServerPipe.ClientConnected += OnEnrollmentClientConnected;
        _enrollmentServerPipe.ClientDisconnected += OnEnrollmentClientDisconnected;
        _enrollmentServerPipe.StartFailed += OnEnrollmentPipeStartFailed;
        _cloudStore.EnrollmentApplyFailed += OnEnrollmentApplyFailed;
        _cloudStore.EnrollmentProfileChanged += OnEnrollmentChanged;
    }

    private void UnregisterEvents()
    {
        _enrollmentServerPipe.ClientConnected -= OnEnrollmentClientConnected;
        _enrollmentServerPipe.ClientDisconnected -= OnEnrollmentClientDisconnected;
        _enrollmentServerPipe.StartFailed -= OnEnrollmentPipeStartFailed;
        _cloudStore.EnrollmentApplyFailed -= OnEnrollmentApplyFailed;
        _cloudStore.EnrollmentProfileChanged -= OnEnrollmentChanged;
    }

    /// <summary>
    /// Reports ENROLLED with SUCCESS to the connected client. With no client, it only logs a
    /// warning, and nothing is queued for later.
    /// </summary>
    private async void OnEnrollmentChanged()
    {
        if (_enrollmentServerPipe.IsConnected)
        {
            await SendResponse(EnrollmentStatus.ENROLLED, ErrorCode.SUCCESS);
            return;
        }
        _eventLogger.LogWarning((int)EventLogIds.ProfileMessageReceived, "Failed send enrollment response");
    }

    /// <summary>
    /// Same as OnEnrollmentChanged but reports UNENROLLED with ENROLLEMNT_TOKEN_EMPTY.
    /// </summary>
    private async void OnEnrollmentApplyFailed()
    {
        if (_enrollmentServerPipe.IsConnected)
        {
            await SendResponse(EnrollmentStatus.UNENROLLED, ErrorCode.ENROLLEMNT_TOKEN_EMPTY);
            return;
        }
        _eventLogger.LogWarning((int)EventLogIds.ProfileMessageReceived, "Failed send enrollment response");
    }

    /// <summary>
    /// Wraps the status in EnrollmentArgs inside a CMD_ENROLLMENT_APPLY PipeCommand, serializes it
    /// with SendHandler, and sends the bytes tagged as JSON data.
    /// </summary>
    private async ValueTask SendResponse(EnrollmentStatus enrollmentEnum, ErrorCode errorCodeEnum)
    {
        var enrollmentArgs = new EnrollmentArgs
        {
            Status = enrollmentEnum,
            ErrorCode = errorCodeEnum
        };
        var pipeCommand =
            new PipeCommand(CommandTypes.CMD_ENROLLMENT_APPLY, PayloadTypes.ENROLLMENT_ARGS, enrollmentArgs);
        var data = SendHandler.Handle(pipeCommand);

        var dataCommand = new DataTranfereCommand { DataTypes = DataTypes.JsonData, Data = data };
        await _enrollmentServerPipe.SendAsync(dataCommand);
        // The serialized buffer is cleared only after the send has completed.
        DataWiper.ClearByteArray(ref data);
    }

    private void OnEnrollmentPipeStartFailed()
    {
        _eventLogger.LogError((int)EventLogIds.PipeMessageReceived, "Failed starting '{pipeName}'", _enrollmentServerPipe.PipeName);
        // A failure raised while a restart is running returns here without arming the timer again.
        if (_isRestarting)
        {
            return;
        }
        _restartTimer?.Start(1);
    }

    private void OnEnrollmentClientDisconnected()
    {
        _eventLogger.LogInformation((int)EventLogIds.PipeMessageReceived, "Client disconnected from '{pipeName}'", _enrollmentServerPipe.PipeName);
        if (_isRestarting)
        {
            return;
        }
        // The flag covers Stop/Start so that start failures during it don't arm the timer and a
        // timed restart returns early.
        _isRestarting = true;
        _enrollmentServerPipe.Stop();
        _enrollmentServerPipe.Start();
        _isRestarting = false;
    }

    private void OnEnrollmentClientConnected()
    {
        // A successful connection restores the full restart budget.
        _restartCount = MAX_RESTART_TRIES;

        _eventLogger.LogInformation((int)EventLogIds.PipeMessageReceived, "Client connected to '{pipeName}'", _enrollmentServerPipe.PipeName);
    }

    /// <summary>
    /// Receive callback registered by StartPipeAsync. Checks run in order: null data, client
    /// process verification, deserialization, empty text. Only then is the profile applied.
    /// </summary>
    private async ValueTask DataReceivedCallback(DataTranfereCommand dataTranfereCommand)
    {
        if (dataTranfereCommand.Data == null)
        {
            _eventLogger.LogCritical((int)EventLogIds.RestartPipe, "Failed process async pipe command, data is (null)");
            return;
        }

        if (!VerifyClientProcess())
        {
            _eventLogger.LogError((int)EventLogIds.VerifyConnecting, "Failed apply enrollment, client process could not be verified");
            return;
        }

        string? enrollment;
        var pipeCommand = ReceiveHandler.Handle<PipeCommand>(dataTranfereCommand.Data);
        // The payload text is read before Dispose below. A failed deserialization leaves
        // enrollment null, which the empty check rejects.
        enrollment = pipeCommand?.DataObject.Data.ToString();
        pipeCommand?.Dispose();
        _eventLogger.LogInformation((int)EventLogIds.PipeMessageReceived, "Date received from EnrollmentPipe: {length} chars", enrollment?.Length ?? 0);

        if(string.IsNullOrEmpty(enrollment))
        {
            _eventLogger.LogError((int)EventLogIds.RestartPipe, "Failed apply enrollment, data is empty");
            return;
        }
        // No reply is sent here; responses go out only from the cloud store event handlers.
        await _cloudHandler.ApplyEnrollmentProfile(enrollment);
    }

    /// <summary>
    /// Skips while a restart is running and stops when the budget reaches 0. Otherwise it consumes
    /// one try and stops then starts the pipe. All work is synchronous, so it returns an already
    /// completed ValueTask.
    /// </summary>
    private ValueTask RestartServerPipeAsync()
    {
        if (_isRestarting)
        {
            return ValueTask.CompletedTask;
        }

        if (_restartCount == 0)
        {
            _eventLogger.LogError((int)EventLogIds.RestartPipe, "Failed restarting '{pipe}' {count} times, please restart service", nameof(EnrollmentPipeHandler), MAX_RESTART_TRIES);
            return ValueTask.CompletedTask;
        }

        _restartCount--;
        _isRestarting = true;
        _eventLogger.LogInformation((int)EventLogIds.PipeMessageReceived, "Restarting '{pipe}'", nameof(EnrollmentPipeHandler));

        _enrollmentServerPipe.Stop();
        _enrollmentServerPipe.Start();
        _isRestarting = false;
        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// Any exception from verification counts as rejection: its message is logged and false makes
    /// DataReceivedCallback drop the data.
    /// </summary>
    private bool VerifyClientProcess()
    {
        try
        {
            VerificationFactory.CreateVerification(_eventLogger).VerifyConnectingClientProcess(_enrollmentServerPipe.PipeStream);
            return true;
        }
        catch (Exception ex)
        {
            _eventLogger.LogError((int)EventLogIds.VerifyConnecting, "Failed validate client, exception: '{ex}:", ex.Message);
            return false;
        }

    }

    /// <summary>
    /// Initialization comes before Start so the receive callback is in place before any client
    /// connects.
    /// </summary>
    internal async ValueTask StartPipeAsync()
    {
        await _enrollmentServerPipe.InitializeAsync(DataReceivedCallback, null);
        RegisterEvents();
        _enrollmentServerPipe.Start();
    }

    /// <summary>
    /// Handlers are removed and the timer stopped before the pipe stops, so no event handler or
    /// pending timed restart acts on the pipe being shut down.
    /// </summary>
    internal ValueTask StopPipeAsync()
    {
        UnregisterEvents();
        _restartTimer.Stop();
        _enrollmentServerPipe.Stop();
        return ValueTask.CompletedTask;
    }
}
