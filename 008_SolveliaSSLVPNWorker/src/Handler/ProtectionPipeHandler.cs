using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DataTransfere.Enumerations;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.Verification;
using Solvelia.SSLVPN.Worker.Commands;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Handler;

/// <summary>
/// Serves the client's synchronous protection pipe: each request names a load command, which
/// answers through the pipe itself. Restarts the pipe after a disconnect or a failed start.
/// </summary>
[SupportedOSPlatform("Windows")]
internal class ProtectionPipeHandler
{
    private const int MAX_RESTART_TRIES = 5;

    private readonly ILogger _eventLogger;
    private readonly IProtectionServerPipe _protectionServerPipe;
    private readonly ICommandMapper _commandMapper;

    private bool _isRestarting;
    private int _restartCount = MAX_RESTART_TRIES;

    public ProtectionPipeHandler(ILoggerFactory loggerFactory, IProtectionServerPipe protectionServerPipe, ICommandMapper commandMapper)
    {
        _eventLogger = loggerFactory.CreateLogger("[Service]");
        _protectionServerPipe = protectionServerPipe;
        _commandMapper = commandMapper;
    }

    private void RegisterEvents()
    {
        _protectionServerPipe.ClientConnected += OnClientConnected;
        _protectionServerPipe.ClientDisconnected += OnClientDisconnected;
        _protectionServerPipe.StartFailed += OnPipeStartFailed;
    }

    private void UnregisterEvents()
    {
        _protectionServerPipe.ClientConnected -= OnClientConnected;
        _protectionServerPipe.ClientDisconnected -= OnClientDisconnected;
        _protectionServerPipe.StartFailed -= OnPipeStartFailed;
    }

    private void OnClientConnected()
    {
        _restartCount = MAX_RESTART_TRIES;
        _eventLogger.LogInformation((int)EventLogIds.PipeMessageReceived, "Client connected to '{pipeName}'", _protectionServerPipe.PipeName);
    }

    private void OnClientDisconnected()
    {
        _eventLogger.LogInformation((int)EventLogIds.PipeMessageReceived, "Client disconnected from '{pipeName}'", _protectionServerPipe.PipeName);
        RestartPipe(false);
    }

    private void OnPipeStartFailed()
    {
        _eventLogger.LogError((int)EventLogIds.PipeMessageReceived, "Failed starting '{pipeName}'", _protectionServerPipe.PipeName);
        // A failed start retries after one second and uses up one try.
        Task.Run(async () =>
        {
            await Task.Delay(1000);
            RestartPipe(true);
        });
    }

    private void RestartPipe(bool countTry)
    {
        if (_isRestarting)
        {
            return;
        }

        if (countTry)
        {
            if (_restartCount == 0)
            {
                _eventLogger.LogError((int)EventLogIds.RestartPipe, "Failed restarting '{pipe}' {count} times, please restart service", nameof(ProtectionPipeHandler), MAX_RESTART_TRIES);
                return;
            }
            _restartCount--;
        }

        _isRestarting = true;
        _protectionServerPipe.Stop();
        _protectionServerPipe.Start();
        _isRestarting = false;
    }

    private bool VerifyClientProcess()
    {
        try
        {
            VerificationFactory.CreateVerification(_eventLogger).VerifyConnectingClientProcess(_protectionServerPipe.PipeStream);
            return true;
        }
        catch (Exception ex)
        {
            _eventLogger.LogError((int)EventLogIds.VerifyConnecting, "Failed validate client, exception: '{ex}:", ex.Message);
            return false;
        }
    }

    /// <summary>
    /// JSON requests are pipe commands, other types binary data commands; the load command mapped
    /// to the command type gets the request and answers.
    /// </summary>
    private void DataReceivedCallback(DataTranfereCommand dataTranfereCommand)
    {
        if (dataTranfereCommand?.Data == null)
        {
            _eventLogger.LogCritical((int)EventLogIds.PipeMessageReceived, "Failed process protection pipe command, data is (null)");
            return;
        }

        try
        {
            CommandTypes commandType;
            object receivedCommand;
            if (dataTranfereCommand.DataTypes == DataTypes.JsonData)
            {
                var pipeCommand = ReceiveHandler.Handle<PipeCommand>(dataTranfereCommand.Data)
                    ?? throw new InvalidOperationException("Pipe command is (null)");
                commandType = pipeCommand.Command;
                receivedCommand = pipeCommand;
            }
            else
            {
                var dataCommand = DataCommandFactory.DeserializeBaseCommand(dataTranfereCommand.Data);
                commandType = dataCommand.Command;
                receivedCommand = dataCommand;
            }

            ILoadCommand loadCommand = _commandMapper.CreateLoadCommand(commandType)
                ?? throw new ArgumentNullException($"Couldn't find command: {commandType}");
            loadCommand.Execute(_protectionServerPipe, receivedCommand);
            (receivedCommand as PipeCommand)?.Dispose();
        }
        catch (Exception ex)
        {
            _eventLogger.LogError((int)EventLogIds.PipeMessageReceived, "Failed processing protection pipe command, exception: '{ex}'", ex.Message);
        }
    }

    internal void StartPipe()
    {
        _protectionServerPipe.Initialize(DataReceivedCallback, VerifyClientProcess);
        RegisterEvents();
        _protectionServerPipe.Start();
    }

    internal void StopPipe()
    {
        UnregisterEvents();
        _protectionServerPipe.Stop();
    }
}
