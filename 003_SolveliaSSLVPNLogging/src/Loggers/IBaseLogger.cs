/*
 * Common logging calls. LogAsync takes a finished entry, while six helpers take message text plus
 * extra data, which is optional except in the connection variants.
 */
using Solvelia.SSLVPN.Logging.DTOs;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Logging.Loggers;

public interface IBaseLogger
{
    Task LogAsync(LogDTO logData);

    Task LogInfo(string message, string optData = "");
    Task LogWarning(string message, string optData = "");
    Task LogError(string message, string optData = "");

    Task LogConnectionInfo(string message, string optData);
    Task LogConnectionWarning(string message, string optData);
    Task LogConnectionError(string message, string optData);
}
