/*
 * Deserializes a JSON filter list, runs the given logs through a filter service built from it, and
 * writes each surviving entry to the logger inside a FILTERED scope.
 */
using System.Diagnostics;

using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Filters;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Logging.Services;


/// <summary>
/// Writes the logs matching a JSON filter list to the given logger in debug builds.
/// </summary>
public static class FilterDebugger
{
    /// <summary>
    /// Conditional("DEBUG") means calls to this method, including evaluation of their arguments,
    /// are dropped wherever the DEBUG symbol is not defined.
    /// </summary>
    [Conditional("DEBUG")]
    public static void WriteDebugLog(ILogger logger, IEnumerable<LogDTO> currentList, string filterJson)
    {
        var filterList = JsonConvert.DeserializeObject<FilterList>(filterJson);
        
        // A JSON literal null gives null here, while malformed JSON throws from DeserializeObject
        // instead of reaching this check.
        if (filterList == null)
        {
            logger.LogError("List is empty");
            return;
        }
        
        var logsToAnd = FilterServiceFactory.Create(filterList).Filter(currentList);

        using (logger.BeginScope("FILTERED"))
        {
            // Filter returns a lazy sequence, so the filtering work happens during this loop.
            foreach (var log in logsToAnd)
            {
                logger.LogInformation("Source: {s}, Severity: {l}, Date: {d}, Message: {m}", log.Source, log.Severity, log.IsoDate, log.Data);
            }
        }
    }
}
