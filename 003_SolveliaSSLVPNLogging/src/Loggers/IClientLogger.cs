/*
 * Adds reading, deletion and setup of stored client log entries to the base logger and the ILogger
 * contract. ReadAllLogDataAsync defaults to 10000 entries, and the deletions here return no task.
 */
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Enumerations;
using Solvelia.SSLVPN.Logging.Stores;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Logging.Loggers;
public interface IClientLogger : IBaseLogger, ILogger
{
    Task<IEnumerable<LogDTO>> ReadAllLogDataAsync(int limit = 10000);

    void DeleteCompleteLog();
    void DeleteLogByTag(LogTag logTag);
    void DeleteLogByConnection(string connectionId);
    List<LogDTO> GetConnectionsLogData();
    List<LogDTO> GetCompleteLog();
    void InitLog();
    Task InitStoreAsync();
}
