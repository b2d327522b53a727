using Solvelia.SSLVPN.Logging.DTOs;
using System.Collections.ObjectModel;
using Solvelia.SSLVPN.Logging.Enumerations;
using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Logging.Stores
{
    /// <summary>
    /// Holds every received entry in _completeLogs and a filtered, row-capped view in
    /// _filteredLogs, which is what LogCollection exposes for display.
    /// </summary>
    public class LogsStore : ILogsStore
    {
        private readonly ObservableCollection<LogDTO> _filteredLogs = [];
        private readonly ObservableCollection<LogDTO> _completeLogs = [];
        private const int MAX_ROWS_SRVICE = 500;
        private const int MAX_LOGS_STORE = 1100;
        /// <summary>
        /// Must stay below MAX_LOGS_STORE; trimming fires above 1100 entries and cuts back to 1000,
        /// so it runs about once per 100 added entries.
        /// </summary>
        private const int KEEP_ROWS = 1000; //related to MAX_LOGS_STORE max

        private int _lastMaxRow = 50;
        private bool _logDataLoaded = false;
        private LogTag _lastLogTag = LogTag.All;
        private LogPageLevelEnum _lastLogLevel = LogPageLevelEnum.All;

        public ObservableCollection<LogDTO> LogCollection
        {
            get { return _filteredLogs; }
        }

        /// <summary>
        /// Keeps the newest KEEP_ROWS by insertion position, not by date, so entries should arrive
        /// in time order for this to drop the oldest.
        /// </summary>
        private void DeleteOldestLogs()
        {
            if (_completeLogs.Count > MAX_LOGS_STORE)
            {
                var tmp = new List<LogDTO>(_completeLogs);
                _completeLogs.Clear();

                var lastRows = tmp.TakeLast(KEEP_ROWS).ToList();

                foreach (var log in lastRows)
                {
                    _completeLogs.Add(log);
                }

                // The displayed view may hold entries just removed, so it is rebuilt with the last
                // tag and row limit.
                FilterCollection(_lastLogTag, _lastMaxRow, _lastLogLevel);
            }
        }

        public IEnumerable<LogDTO> GetLogCollection()
        {
            return _completeLogs.OrderBy(x => x.Date);
        }

        //returns a sorted collection in the form of a list
        public List<LogDTO> GetLogCollectionList()
        {
            return _completeLogs.OrderBy(x => x.Date).ToList();
        }

        /// <summary>
        /// Removes entries that share both Date and Message, keeping the first one after the stable
        /// sort by date.
        /// </summary>
        public void SortCollectionByDate()
        {
            var sortedList = _completeLogs.ToList().OrderBy(x => x.Date);

            _completeLogs.Clear();

            foreach (var logData in sortedList)
            {
                bool isDuplicate = _completeLogs.Any(log => log.Date == logData.Date && log.Message == logData.Message);

                if (!isDuplicate)
                {
                    _completeLogs.Add(logData);
                }
            }
        }

        /// <summary>
        /// The tag, limit and level are remembered so that AddLogAsync and DeleteOldestLogs can
        /// apply the same filter later.
        /// </summary>
        public void FilterCollection(LogTag tag, int maxRows, LogPageLevelEnum level = LogPageLevelEnum.All)
        {
            _lastLogTag = tag;
            _lastMaxRow = maxRows;
            _lastLogLevel = level;

            IEnumerable<LogDTO> filteredLogs = _completeLogs;
            IEnumerable<LogDTO> levelLogs = _completeLogs.Where(MatchesLevel);

            if (tag != LogTag.All)
            {
                filteredLogs = levelLogs
                    .Where(logData => logData.Tag == tag)
                    .OrderBy(logData => logData.Date)
                    .TakeLast(maxRows);
            }
            else
            {
                filteredLogs = levelLogs
                    .OrderBy(logData => logData.Date)
                    .TakeLast(maxRows);
            }

            int totalCount = filteredLogs.Count();
            // TakeLast already caps the count at maxRows, so rowCount always equals totalCount and
            // Take changes nothing.
            int rowCount = totalCount <= maxRows ? totalCount : maxRows;

            filteredLogs = filteredLogs.Take(rowCount);

            //limits the number of rendered rows until the next update to the count of "maxRows"
            _filteredLogs.Clear(); 

            foreach (var logData in filteredLogs)
            {
                // Compares by == rather than by Date and Message, so entries that are equal only
                // in content can both appear here.
                bool isDuplicate = _filteredLogs.Any(log => log == logData);

                if (!isDuplicate)
                {
                    _filteredLogs.Add(logData);
                }
            }
        }

        /// <summary>
        /// ErrorWarning keeps the warnings and errors, All every entry.
        /// </summary>
        private bool MatchesLevel(LogDTO logData)
        {
            return _lastLogLevel == LogPageLevelEnum.All || logData.Severity is LogSeverity.Warning or LogSeverity.Error;
        }

        public Task AddLogAsync(LogDTO dto)
        {
            // Trimming runs before the add, so the store can briefly hold MAX_LOGS_STORE + 1
            // entries.
            DeleteOldestLogs();

            bool isDuplicate = _completeLogs.Any(log => log == dto);

            if (!isDuplicate)
            {
                _completeLogs.Add(dto);

                //If all log data should be displayed, is used here
                if ((_lastLogTag == dto.Tag || _lastLogTag == LogTag.All) && MatchesLevel(dto))
                {
                    LogCollection.Add(dto);
                }

            }

            return Task.CompletedTask;
        }

        public int GetLogCount()
        {
            return _completeLogs.Count;
        }

        /// <summary>
        /// Removes from the complete store only; the displayed view keeps these entries until it is
        /// filtered again.
        /// </summary>
        public void RemoveLog(IEnumerable<LogDTO> logsToRemove)
        {
            foreach (LogDTO log in logsToRemove)
            {
                var _index = _completeLogs.IndexOf(log);

                if (_index >= 0)
                {
                    _completeLogs.RemoveAt(_index);
                }
            }
        }

        /// <summary>
        /// Clears only the displayed view; _completeLogs keeps its entries.
        /// </summary>
        public void RemoveLogDataAll()
        {
            LogCollection.Clear();
        }

        public async Task UpdateList(IEnumerable<LogDTO> logUpdateListData)
        {
            // Loads at most once; later calls return without changes.
            if (_logDataLoaded)
            {
                return;
            }

            //Important: Limits the number of displayed log rows and saves it into the cache inside the service; 
            //if the timestamps are to concise, multiple entries may occur inside the GUI (until the next service-restart)
            if (logUpdateListData.Count() >= MAX_ROWS_SRVICE)
            {
                // With 620 entries, skipCount is 120 and the last 500 are kept, taken by position
                // in the input.
                int skipCount = logUpdateListData.Count() - MAX_ROWS_SRVICE;
                logUpdateListData = logUpdateListData.Skip(skipCount);
            }

            foreach (var log in logUpdateListData)
            {
                _completeLogs.Add(log);
            }
            
            SortCollectionByDate();
            FilterCollection(LogTag.All, 50);

            //required because of the interface contract, can only return Task
            await Task.CompletedTask;
            
            // Set only after loading succeeds, so an exception above allows a later retry.
            _logDataLoaded = true;
        }
    }
}
