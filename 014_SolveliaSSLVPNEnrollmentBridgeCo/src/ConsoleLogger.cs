using System.Runtime.Versioning;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Handler;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Enums;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core;

/// <summary>
/// Formats log lines as " [time] [ LEVEL ]: text", the form the ConsoleLog viewer parses and
/// colours, and hands them to the ConsoleLogHandler through LogEvent.
/// </summary>
[SupportedOSPlatform("windows")]
public static class ConsoleLogger
{
    public static event Action<string>? LogEvent;
    /// <summary>
    /// Raised for every logged error, so the status window can show the failure.
    /// </summary>
    public static event Action? ErrorEvent;

    private static void Log(string level, string message)
    {
        LogEvent?.Invoke($" [{DateTime.Now:HH:mm:ss}] [ {level} ]: {message}");
    }

    public static void LogInformation(string message) => Log("INFO", message);

    public static void LogWarning(string message) => Log("WARNING", message);

    public static void LogSuccess(string message) => Log("SUCCESS", message);

    public static void LogError(string message)
    {
        Log("ERROR", message);
        ErrorEvent?.Invoke();
    }

    /// <summary>
    /// Logs the error and ends the application through the ShutdownHandler with the given exit
    /// code.
    /// </summary>
    public static void LogErrorAndCloseApplication(string message, int exitCode)
    {
        LogError(message);
        ShutdownHandler.TriggerShutDownEvent(message, exitCode);
    }

    public static void LogInvalidArgs(string message)
    {
        LogErrorAndCloseApplication(message, (int)ShutdownCode.InvalidArgs);
    }
}
