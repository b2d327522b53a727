/*
 * Runs one enrollment exchange over an AsyncPipeClient. Startup subscribes to the pipe's events
 * and starts it. On connect, SendEnrollCommand wraps the second application argument as JSON bytes
 * and sends it, after HandleFeedback has started a 10-second reply timer. A received message sets
 * _gotFeedback and is decoded into EnrollmentArgs, which picks the success or failure event and,
 * in some console modes, the exit code. _sendCommandsAlready links the callbacks: it blocks a
 * second send and makes a later disconnect end the app.
 */
using System;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Newtonsoft.Json;
using Solvelia.SSLVPN.DataTransfere.Enumerations;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Extensions;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Pipe;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Enums;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.EventArguments;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Models;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Utilities;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Handler;

[SupportedOSPlatform("windows")]
public class PipeHandler
{
    private AsyncPipeClient _asyncPipe;

    /// <summary>
    /// Set only after SendData has completed; a second connect then takes the stop branch instead
    /// of resending, and a disconnect ends the app.
    /// </summary>
    private bool _sendCommandsAlready;
    private DataTransferCommand _command;
    /// <summary>
    /// Set by any incoming message and checked once, on the timer's first tick.
    /// </summary>
    private bool _gotFeedback;
    private DispatcherTimer? _dispatcherTimer;

    public event Action ConnectedEvent;
    public event Action DisconnectedEvent;
    public event Action<CommandStatusEnum> EnrollCommandReceived;
    public event Action PipeStartEvent;


    public PipeHandler(AsyncPipeClient asyncPipe)
    {
        _asyncPipe = asyncPipe;
    }

    private void OnDisconnectEvent(object? sender, EventArgs e)
    {
        DisconnectedEvent?.Invoke();
    }

    /// <summary>
    /// Tick handler for the timer, which fires 10 seconds after HandleFeedback. With no message by
    /// then it stops the pipe and exits with code 17. It stops the timer in both cases, so the
    /// check runs once.
    /// </summary>
    private void StartTimer(object sender, EventArgs e)
    {
        if (!_gotFeedback)
        {
            OnNoFeedback();
        }

        _dispatcherTimer?.Stop();
    }

    private void OnNoFeedback()
    {
        _asyncPipe.Stop();
        ConsoleLogger.LogErrorAndCloseApplication("There were no respond from the client, please check the enrollment in cloud or client", 17);
    }

    /// <summary>
    /// Each connect calls SendEnrollCommand, so a reconnect after a successful send reaches the
    /// already-sent branch.
    /// </summary>
    private void OnConnectedEvent(object? sender, EventArgs e)
    {
        ConnectedEvent?.Invoke();
        ConsoleLogger.LogInformation("Pipe connected to 'Solvelia VPN Client Service'");
        SendEnrollCommand();
    }

    private async void OnDataReceivedEvent(object? sender,
        AsyncPipeDataReceivedEventArgs e)
    {
        // Set before decoding, so a reply that fails to decode still counts as feedback and the
        // no-response exit does not follow.
        _gotFeedback = true;
        await ProcessCommandsAsync(e.Data);
    }

    private Task ProcessCommandsAsync(DataTransferCommand data)
    {
        var enrollmentResponse = ConvertFromDataTransferCommand(data);
        // Success needs both SUCCEED and ErrorCodeEnum.SUCCESS; a null response, or SUCCEED with
        // any other code, takes the failure branch.
        if (enrollmentResponse != null && enrollmentResponse.Status == EnrollmentEnum.SUCCEED &&
            enrollmentResponse.ErrorCode == ErrorCodeEnum.SUCCESS)
        {
            ConsoleLogger.LogSuccess("Enrollment-Command successfully executed, you should be able to see the client in the cloud webinterface");
            EnrollCommandReceived?.Invoke(CommandStatusEnum.SUCCESS);
            // The app closes itself only with the command console and no WPF view, or with no
            // console at all; in other modes it stays open after reporting.
            if ((ArgumentHandler.UsesCmdConsole && !ArgumentHandler.UsesWpf) || !ArgumentHandler.UsesConsole)
            {
                ConsoleLogHandler.TriggerCloseEvent();
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Application.Current.Shutdown((int)ShutdownCode.EnrollCommandSuccess);
                });
            }
        }
        else
        {
            ConsoleLogger.LogError("Enrollment-Command failed to execute, please consider trying again");
            EnrollCommandReceived?.Invoke(CommandStatusEnum.FAILED);
            if ((ArgumentHandler.UsesCmdConsole && !ArgumentHandler.UsesWpf) || !ArgumentHandler.UsesConsole)
            {
                ConsoleLogHandler.TriggerCloseEvent();
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Application.Current.Shutdown((int)ShutdownCode.EnrollCommandFail);
                });
            }
        }

        return Task.CompletedTask;
    }

    private EnrollmentArgs? ConvertFromDataTransferCommand(DataTransferCommand command)
    {
        if (command.Data is null)
        {
            return null;
        }

        // Replies use the same shape ConvertCommand sends: UTF-8 JSON of a PipeCommand. The inner
        // payload is serialized again so it can be read as EnrollmentArgs. A null PipeCommand
        // gives the text "null" and so a null result.
        var str = System.Text.Encoding.UTF8.GetString(command.Data);
        var data = JsonConvert.DeserializeObject<PipeCommand>(str);

        var serializedData = JsonConvert.SerializeObject(data?.DataObject.Data);
        var payloadObj = JsonConvert.DeserializeObject<EnrollmentArgs>(serializedData);
        return payloadObj;
    }

    private void HandleFeedback()
    {
        // start receiving messages
        _asyncPipe.StartReceivingMessages();

        // The timer is bound to the application dispatcher, so StartTimer runs on the UI thread.
        // It starts before the send, so the 10 seconds include the send itself.
        _dispatcherTimer = new DispatcherTimer(DispatcherPriority.Send, Application.Current.Dispatcher)
        {
            Interval = TimeSpan.FromSeconds(10)
        };
        _dispatcherTimer.Tick += StartTimer;
        _dispatcherTimer.Start();
    }

    public void Startup()
    {
        // register connect event
        _asyncPipe.ConnectedEvent += OnConnectedEvent;

        // register disconnect event
        _asyncPipe.DisconnectedEvent += OnDisconnectEvent;

        // call callback function - it sends the enroll request
        _asyncPipe.DataReceivedEvent += OnDataReceivedEvent;

        // Handlers are attached before Start so that a connect or message raised during start-up
        // reaches them.
        _asyncPipe.Start();

        PipeStartEvent?.Invoke();

        // Subscribing to its own event makes each pipe disconnect, forwarded by OnDisconnectEvent,
        // also run OnOwnDisconnectedEvent.
        DisconnectedEvent += OnOwnDisconnectedEvent;
    }

    private void OnOwnDisconnectedEvent()
    {
        // A disconnect before the command was sent leaves the app running.
        if (_sendCommandsAlready)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                Application.Current.Shutdown((int)ShutdownCode.DisconnectAfterSend);
            });
        }
    }

    public DataTransferCommand ConvertCommand(string command)
    {
        // Wraps the raw argument in a PipeCommand, serializes it to JSON and encodes it as UTF-8
        // bytes tagged JsonData.
        var payload = new PipeCommand(CommandTypes.PipeCommand, PayloadTypes.Bytes, command);

        var transferCommand = new DataTransferCommand
        {
            DataTypes = DataTypes.JsonData,
            Data = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(payload))
        };

        return transferCommand;
    }

    public async void SendEnrollCommand()
    {
        // With no arguments nothing is sent and the reply timer is not started.
        if (ArgumentHandler.AppArgs is null)
        {
            return;
        }

        // LogErrorAndCloseApplication is expected to end the app; execution returns without
        // sending again.
        if (_sendCommandsAlready)
        {
            ConsoleLogger.LogErrorAndCloseApplication("Stopping application, commands were already send. Check enrollment status in client or cloud.", 1);
            return;
        }


        HandleFeedback();
        // Reading index 1 needs at least two arguments; with fewer, the indexer throws.
        var command = ArgumentHandler.AppArgs[1];
        _command = ConvertCommand(command);
        await _asyncPipe.SendData(_command);
        // Set only once the send has completed, so a send that throws leaves it false.
        _sendCommandsAlready = true;

        ConsoleLogger.LogInformation("Commands were send through pipe, waiting for response...");
    }

    public void Dispose()
    {
        _asyncPipe.Stop();
    }
}
