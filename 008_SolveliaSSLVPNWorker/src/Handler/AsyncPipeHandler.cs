using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DataTransfere.Enumerations;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.Utilities;
using Solvelia.SSLVPN.Verification;
using Solvelia.SSLVPN.Win32.Processes;
using Solvelia.SSLVPN.Worker.Commands;
using Solvelia.SSLVPN.Worker.Stores;
using Solvelia.SSLVPN.Worker.Utils;
using System.Runtime.Versioning;
using System.Security;

namespace Solvelia.SSLVPN.Worker.Handler;

/// <summary>
/// Serves the client over the async pipe: each received message runs through the service's command
/// map, and commands and events go back to the client. Restarts the pipe like EnrollmentPipeHandler.
/// </summary>
[SupportedOSPlatform("Windows")]
internal class AsyncPipeHandler
{
    private const int MAX_RESTART_TRIES = 5;

    private readonly ILogger _eventLogger;
    private readonly IAsyncServerPipe _asyncServerPipe;
    private readonly ICommandMapper _commandMapper;
    private readonly ServiceStore _serviceStore;
    private readonly DelayedTimer _restartTimer;

    private bool _isRestarting;
    private int _restartCount = MAX_RESTART_TRIES;

    /// <summary>
    /// Raised once a client is connected and its process is known.
    /// </summary>
    internal event Action? ClientConnected;

    /// <summary>
    /// True while the connected client process runs elevated; elevated commands check it.
    /// </summary>
    internal bool ClientIsElevated { get; private set; }

    public AsyncPipeHandler(ILoggerFactory loggerFactory, IAsyncServerPipe asyncServerPipe, ICommandMapper commandMapper, ServiceStore serviceStore)
    {
        _eventLogger = loggerFactory.CreateLogger("[Service]");
        _asyncServerPipe = asyncServerPipe;
        _commandMapper = commandMapper;
        _serviceStore = serviceStore;
        _restartTimer = new DelayedTimer(async () => await RestartServerPipeAsync());
    }

    private void RegisterEvents()
    {
        _asyncServerPipe.ClientConnected += OnClientConnected;
        _asyncServerPipe.ClientDisconnected += OnClientDisconnected;
        _asyncServerPipe.StartFailed += OnPipeStartFailed;
    }

    private void UnregisterEvents()
    {
        _asyncServerPipe.ClientConnected -= OnClientConnected;
        _asyncServerPipe.ClientDisconnected -= OnClientDisconnected;
        _asyncServerPipe.StartFailed -= OnPipeStartFailed;
    }

    private void OnClientConnected()
    {
        _restartCount = MAX_RESTART_TRIES;
        _eventLogger.LogInformation((int)EventLogIds.PipeMessageReceived, "Client connected to '{pipeName}'", _asyncServerPipe.PipeName);

        _serviceStore.SetClientProcess(_asyncServerPipe.PipeStream);
        ClientIsElevated = IsClientElevated();

        ClientConnected?.Invoke();
    }

    private void OnClientDisconnected()
    {
        _eventLogger.LogInformation((int)EventLogIds.PipeMessageReceived, "Client disconnected from '{pipeName}'", _asyncServerPipe.PipeName);
        ClientIsElevated = false;
        _serviceStore.SetClientProcess(null);

        if (_isRestarting)
        {
            return;
        }
        // Like the enrollment pipe, a disconnect restarts at once so the next client can connect.
        _isRestarting = true;
        _asyncServerPipe.Stop();
        _asyncServerPipe.Start();
        _isRestarting = false;
    }

    private void OnPipeStartFailed()
    {
        _eventLogger.LogError((int)EventLogIds.PipeMessageReceived, "Failed starting '{pipeName}'", _asyncServerPipe.PipeName);
        if (_isRestarting)
        {
            return;
        }
        _restartTimer.Start(1);
    }

    private ValueTask RestartServerPipeAsync()
    {
        if (_isRestarting)
        {
            return ValueTask.CompletedTask;
        }

        if (_restartCount == 0)
        {
            _eventLogger.LogError((int)EventLogIds.RestartPipe, "Failed restarting '{pipe}' {count} times, please restart service", nameof(AsyncPipeHandler), MAX_RESTART_TRIES);
            return ValueTask.CompletedTask;
        }

        _restartCount--;
        _isRestarting = true;
        _eventLogger.LogInformation((int)EventLogIds.PipeMessageReceived, "Restarting '{pipe}'", nameof(AsyncPipeHandler));

        _asyncServerPipe.Stop();
        _asyncServerPipe.Start();
        _isRestarting = false;
        return ValueTask.CompletedTask;
    }

    private bool IsClientElevated()
    {
        try
        {
            var clientProcess = _serviceStore.ClientProcess;
            if (clientProcess is null)
            {
                return false;
            }

            using IProcessService processService = ProcessServiceFactory.Create();
            return processService.IsRunningElevated(clientProcess.Handle);
        }
        catch (Exception ex)
        {
            _eventLogger.LogWarning((int)EventLogIds.VerifyConnecting, "Failed check client elevation, exception: '{ex}'", ex.Message);
            return false;
        }
    }

    private bool VerifyClientProcess()
    {
        try
        {
            VerificationFactory.CreateVerification(_eventLogger).VerifyConnectingClientProcess(_asyncServerPipe.PipeStream);
            return true;
        }
        catch (Exception ex)
        {
            _eventLogger.LogError((int)EventLogIds.VerifyConnecting, "Failed validate client, exception: '{ex}:", ex.Message);
            return false;
        }
    }

    private async Task ExecutePipeCommandAsync(PipeCommand pipeCommand)
    {
        IPipeCommand command = _commandMapper.CreatePipeCommand(pipeCommand.Command)
            ?? throw new ArgumentNullException($"Couldn't find command: {pipeCommand.Command}");

        if (!command.CanExecute())
        {
            throw new SecurityException($"Insuffient rights for command: {pipeCommand.Command}");
        }

        await command.Execute(pipeCommand);
    }

    private async Task ExecuteDataCommandAsync(DataTranfereCommand dataTranfereCommand)
    {
        DataCommandBase dataCommand = DataCommandFactory.DeserializeBaseCommand(dataTranfereCommand.Data!);
        IDataCommand command = _commandMapper.CreateDataCommand(dataCommand.Command)
            ?? throw new ArgumentNullException($"Couldn't find command: {dataCommand.Command}");

        if (!command.CanExecute())
        {
            throw new SecurityException($"Insuffient rights for command: {dataCommand.Command}");
        }

        await command.Execute(dataTranfereCommand);
    }

    /// <summary>
    /// JSON messages are pipe commands, every other type is a binary data command. A failure is
    /// logged and the read loop goes on.
    /// </summary>
    internal async ValueTask DataReceivedCallback(DataTranfereCommand dataTranfereCommand)
    {
        if (dataTranfereCommand?.Data == null)
        {
            _eventLogger.LogCritical((int)EventLogIds.PipeMessageReceived, "Failed process async pipe command, data is (null)");
            return;
        }

        PipeCommand? pipeCommand = null;
        try
        {
            if (dataTranfereCommand.DataTypes == DataTypes.JsonData)
            {
                pipeCommand = ReceiveHandler.Handle<PipeCommand>(dataTranfereCommand.Data)
                    ?? throw new InvalidOperationException("Pipe command is (null)");
                await ExecutePipeCommandAsync(pipeCommand);
                return;
            }

            await ExecuteDataCommandAsync(dataTranfereCommand);
        }
        catch (Exception ex)
        {
            _eventLogger.LogError((int)EventLogIds.PipeMessageReceived, "Failed processing async pipe command, exception: '{ex}'", ex.Message);
        }
        finally
        {
            pipeCommand?.Dispose();
        }
    }

    /// <summary>
    /// Sends a JSON pipe command to the client; without a client the message is dropped.
    /// </summary>
    internal async Task SendPipeCommandAsync(CommandTypes commandType, PayloadTypes payloadType, object payloadData)
    {
        if (!_asyncServerPipe.IsConnected)
        {
            return;
        }

        var pipeCommand = new PipeCommand(commandType, payloadType, payloadData);
        var data = SendHandler.Handle(pipeCommand);

        await _asyncServerPipe.SendAsync(new DataTranfereCommand { DataTypes = DataTypes.JsonData, Data = data });
        DataWiper.ClearByteArray(ref data);
    }

    /// <summary>
    /// Sends a binary data command (for payloads that carry credentials); without a client the
    /// message is dropped.
    /// </summary>
    internal async Task SendDataCommandAsync<T>(CommandTypes commandType, PayloadTypes payloadType, T payloadData) where T : IBinarySerializable, IDisposable, new()
    {
        if (!_asyncServerPipe.IsConnected)
        {
            return;
        }

        byte[]? data = DataCommandFactory.CreateSendCommand(commandType, payloadType, payloadData);
        await _asyncServerPipe.SendAsync(new DataTranfereCommand { DataTypes = DataTypes.RawData, Data = data });
        DataWiper.ClearNullableByteArray(ref data);
    }

    /// <summary>
    /// The connecting process is verified before it may send anything.
    /// </summary>
    internal async ValueTask StartPipeAsync()
    {
        await _asyncServerPipe.InitializeAsync(DataReceivedCallback, VerifyClientProcess);
        RegisterEvents();
        _asyncServerPipe.Start();
    }

    internal ValueTask StopPipeAsync()
    {
        UnregisterEvents();
        _restartTimer.Stop();
        _asyncServerPipe.Stop();
        ClientIsElevated = false;
        return ValueTask.CompletedTask;
    }
}
