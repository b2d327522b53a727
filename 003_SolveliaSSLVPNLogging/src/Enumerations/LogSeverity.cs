/*
 * Severity levels with values Info 0, Warning 1 and Error 2.
 */
namespace Solvelia.SSLVPN.Logging.Enumerations;

public enum LogSeverity
{
    Info,
    Warning,
    Error,
}
