/*
 * Turns a FilterList into one AND-combined predicate and applies it to a log sequence. Initialize
 * must run before Filter; it walks the filters once, builds the predicate and records
 * source-filter state in fields. Filter reverses the input, keeps the entries that pass the
 * predicate, trims them to an optional size limit and converts each one to a FormattedLogDTO. All
 * of this is lazy, so the work happens only when the caller enumerates the result. Dispose clears
 * the input when it is a List<LogDTO>.
 */
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Enumerations;
using Solvelia.SSLVPN.Logging.Filters;

using System.Collections;

namespace Solvelia.SSLVPN.Logging.Services;

internal class FilterService: IFilterService, IDisposable
{
    /// <summary>
    /// Kept only so that Dispose can reach the sequence last passed to Filter.
    /// </summary>
    private IEnumerable<LogDTO> _existingLogs;
    private readonly FilterList _filterList;

    /// <summary>
    /// Set once a source filter carries a Match; it is passed to every ConvertToFormattedLogDTO
    /// call.
    /// </summary>
    private bool _shouldMatch = false;
    
    private Func<LogDTO, bool> _predicate;
    
    private LogTag _filterSource;
    public LogTag FilterSource => _filterSource;

    public string Match => _match;
    
    private string _match = string.Empty;

    public FilterService(FilterList filterList)
    {
        _filterList = filterList;
    }


    #region Structure processing

    /// <summary>
    /// Starts from a predicate that is always true and ANDs in one clause per recognised filter. An
    /// empty list therefore passes every log, and SizeFilter or other types add nothing here.
    /// </summary>
    private Func<LogDTO, bool>  Predicate(FilterList filterList)
    {
        Func<LogDTO, bool> predicate = log => true;

        foreach (var filter in filterList.Filter)
        {
            switch (filter)
            {
                case FullTextFilter fullTextFilter:
                    predicate = CombinePredicates(predicate, FullTextPredicate(fullTextFilter));
                    break;
                case PeriodFilter periodFilter:
                    predicate = CombinePredicates(predicate, PeriodPredicate(periodFilter));
                    break;
                case SourceFilter sourceFilter:
                    predicate = CombinePredicates(predicate, SourcePredicate(sourceFilter));
                    break;
            }
        }

        return predicate;
    }

    private static Func<LogDTO, bool> CombinePredicates(Func<LogDTO, bool> first, Func<LogDTO, bool> second)
        => log => first(log) && second(log);

    /// <summary>
    /// (logData => logData.Message.Contains(filter.Value))
    /// </summary>
    private static Func<LogDTO, bool> FullTextPredicate(FullTextFilter filter)
        => filter.Operator switch
        {
            "ct" => log => log.Message.Contains(filter.Value, StringComparison.OrdinalIgnoreCase),
            _ => log => true
        };
    
    /// <summary>
    ///  Compares logData.Date with the Unix timestamp in filter.Value
    /// </summary>
    private static Func<LogDTO, bool> PeriodPredicate(PeriodFilter filter)
    {
        // filter.Value = UnixTimestamp
        DateTimeOffset date =  DateTimeOffset.FromUnixTimeSeconds(filter.Value);
        // FromUnixTimeSeconds yields UTC and LocalDateTime shifts it to the host zone, so a Value
        // of 0 on a UTC+1 host becomes 01:00 local time. Log dates are compared as they are,
        // regardless of their Kind.
        var filterDate = date.LocalDateTime;
        // eq and nq compare exact ticks, so a log time with a sub-second part never equals a
        // whole-second filter time. An unknown operator passes every log.
        return filter.Operator switch
        {
            "eq" => log => log.Date == filterDate,
            "nq" => log => log.Date != filterDate,
            "gt" => log => log.Date > filterDate,
            "lt" => log => log.Date < filterDate,
            "ge" => log => log.Date >= filterDate,
            "le" => log => log.Date <= filterDate,
           _ => log => true
        };
    }

    /// <summary>
    /// logData => logData.Arguments.Contains(filter.Match), otherwise logData.Tag == source
    /// </summary>
    private Func<LogDTO, bool> SourcePredicate(SourceFilter filter)
    {
        // Unknown values map to LogTag.All, and each later source filter overwrites the field that
        // FilterSource exposes.
        _filterSource = filter.Value switch
        {
            "client" => LogTag.Client,
            "connection" => LogTag.Connection,
            "service" => LogTag.Service,
            _ => LogTag.All
        };

        // With a Match the clause tests only Arguments, case-insensitively, and ignores the tag
        // entirely.
        if (!string.IsNullOrEmpty(filter.Match))
        {
            _shouldMatch = true;
            _match = filter.Match;
            return log => log.Arguments.Contains(filter.Match, StringComparison.OrdinalIgnoreCase);
        }
        // The lambda reads the field when it is invoked, so it compares against the value left by
        // the last source filter that was processed.
        return log => log.Tag == _filterSource;
    }
    
    #endregion
    
    #region Filtering logics

    /// <summary>
    /// Limits the logs to the size given by a <c>SizeFilter</c>, if present.
    /// </summary>
    private static IEnumerable<LogDTO> ApplySizeFilter(IEnumerable<LogDTO> logs, FilterList filterList)
    {
        // Check if a SizeFilter exists
        var sizeFilter = filterList.Filter.OfType<SizeFilter>().FirstOrDefault();
        
        if (sizeFilter != null)
        {
            // This runs after the reverse and the predicate, so a size of 3 keeps the last three
            // matching entries of the input. Only the first SizeFilter counts, and a value of 0 or
            // less yields nothing.
            return logs.Take(sizeFilter.Value);
        }
        
        return  logs;
    }

    #endregion
    
    
    #region Public members

    /// <summary>
    /// Initializes the FilterService class.
    /// </summary>
    public void Initialize()
    {
        // Filter throws unless this has run. Calling it again rebuilds the predicate and reapplies
        // the source-filter field updates.
        _predicate = Predicate(_filterList);
    }
    
    /// <summary>
    /// Applies a filter, passed with <c>LogFilter</c> class. Returns a bidirectional collection.
    /// </summary>
    /// <param name="existingLogs"></param>
    /// <returns>Bidirectional collection with filtered values</returns>
    public IEnumerable<FormattedLogDTO> Filter(IEnumerable<LogDTO> existingLogs)
    {
        _existingLogs = existingLogs;
        
        ArgumentNullException.ThrowIfNull(_predicate, nameof(Filter));
        
        // Reverse puts the last input entries first.
        var logsToAnd = ApplySizeFilter(_existingLogs.Reverse().Where(_predicate), _filterList);
        
        return logsToAnd.Select(log => log.ConvertToFormattedLogDTO(_shouldMatch)); 
       
    }

    public void Dispose()
    {
        // Clearing a List<LogDTO> also empties the caller's list, and a lazy result enumerated
        // after this point then yields nothing. Other sequence types are left untouched.
        switch (_existingLogs)
        {
            case List<LogDTO> list:
                list.Clear();
                break;
        }
    }
    
    #endregion
}
