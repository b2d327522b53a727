/*
 * Runs a one-time, delayed application shutdown from static state. Initialize subscribes
 * OnShutDownEvent. TriggerShutDownEvent raises the event with a message and an exit code. The
 * handler stores the code, hides the console and flushes pending logs. It then starts a 2-second
 * timer whose tick disposes the pipe handler, releases the instance mutex, closes the console
 * pipes and shuts the app down with the stored code. The pipe and log handlers must be set through
 * the setters beforehand, or their steps are skipped.
 */
using System;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Enums;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Handler;

[SupportedOSPlatform("windows")]
public class ShutdownHandler
{
    public static event Action<string, int>? ShutdownEvent;
    private static int _lastErrorCode = 5375;


    private static PipeHandler? _pipeHandler = null;
    private static ConsoleLogHandler? _consoleLogHandler;

    public static void Initialize()
    {
        ShutdownEvent += OnShutDownEvent;
    }

    private static async void OnShutDownEvent(string message, int errorCode = 5375)
    {
        // Unsubscribes first, so a later trigger no longer reaches this handler.
        ShutdownEvent -= OnShutDownEvent;
        _lastErrorCode = errorCode;
        ConsolePositionHandler.HideConsole();
        await WriteUnwrittenLogs(message);
        await StartShutdownTimer();
    }

    private static Task StartShutdownTimer()
    {
        var timer = new DispatcherTimer(DispatcherPriority.Normal, Application.Current.Dispatcher);
        timer.Interval = TimeSpan.FromSeconds(2);
        // ShutdownSequence runs on the application dispatcher 2 seconds after the timer starts.
        timer.Tick += ShutdownSequence;
        timer.Start();

        return Task.CompletedTask;
    }

    private static async void ShutdownSequence(object? sender, EventArgs e)
    {
        await StopServices(); // first we stop all services
        await ShutdownServices(); // then we shut down everything

        Shutdown(_lastErrorCode); // after that we can shut down the window
    }

    private static Task StopServices()
    {
        // Without a pipe handler, this step also skips releasing the single-instance mutex and
        // hiding the console.
        if (_pipeHandler is null)
        {
            return Task.CompletedTask;
        }

        _pipeHandler.Dispose();
        SingleInstanceHandler.Dispose(); //release mutex

        ConsolePositionHandler.HideConsole();
        return Task.CompletedTask;
    }

    private static async Task ShutdownServices()
    {
        if (_consoleLogHandler is null)
        {
            return;
        }

        ConsoleLogHandler.TriggerCloseEvent();
        await _consoleLogHandler.StopConsolePipes();
    }

    private static void Shutdown(int exitCode)
    {
        // BeginInvoke queues the shutdown on the dispatcher instead of waiting for it.
        Application.Current.Dispatcher?.BeginInvoke(() => { Application.Current.Shutdown(exitCode); });
    }

    private static Task WriteUnwrittenLogs(string message)
    {
        if (ConsoleLogHandler.IsConnected)
        {
            _consoleLogHandler?.WriteLog(message);
            // Writes the message again for as long as logs are pending and the log pipe is
            // connected; the loop ends only when one of the two turns false.
            while (ConsoleLogHandler.HasUnwrittenLogs && ConsoleLogHandler.IsConnected)
            {
                _consoleLogHandler?.WriteLog(message);
            }
        }

        return Task.CompletedTask;
    }

    public static void TriggerShutDownEvent(string message, int errorCode)
    {
        ShutdownEvent?.Invoke(message, errorCode);
    }

    public static void SetConsoleLogHandler(ConsoleLogHandler consoleLogHandler)
    {
        _consoleLogHandler = consoleLogHandler;
    }

    public static void SetPipeHandler(PipeHandler pipeHandler)
    {
        _pipeHandler = pipeHandler;
    }
}
