/*
 * Keeps a display list of log lines, as strings, that mirrors the log store's LogCollection. At
 * construction it starts three tasks without awaiting them: fetching service log data, lazily
 * initializing the store, and copying the current collection in batches that yield to the
 * dispatcher. After that, collection change events keep the list in sync. Reset rebuilds the list
 * from the store, and Add appends lines and drops the oldest beyond SelectedMaxRows. Tag, level or
 * max-rows changes in LogPageState ask the store to refilter. Dispose unsubscribes and clears the
 * list.
 */
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Logging.Stores;
using System.Collections.ObjectModel;

namespace Solvelia.SSLVPN.Gui.Pages.Logging
{
    internal partial class LogsScrollViewerControlVm : VmBase
    {
        
        
        /*** public interface methods *********************************************/
        /**************************************************************************/
        private readonly IClientLogger _clientLogger;
        private readonly LogPageState _logPageState;
        private readonly ILogsStore _logsStore;
        private readonly IAppFunctionsHandler _appFunctionsHandler;
        /// <summary>
        /// The view binds to this list. It holds formatted strings, not LogDTO objects.
        /// </summary>
        public IList<string> CurrentLog => _currentLog;


        /*** private variables ****************************************************/
        /**************************************************************************/
        private const int MAX_LIST_COUNT = 100;

        /// <summary>
        /// Changed by AddLogsPartialAsync, OnCollectionChanged and AddItem, all of which replace or
        /// extend it with AsString output.
        /// </summary>
        private readonly ObservableCollection<string> _currentLog = new();

        private Lazy<Task>? _lazyLogStoreTask;


        /*** constructor **********************************************************/
        /**************************************************************************/
        public LogsScrollViewerControlVm(IAppFunctionsHandler appFunctionsHandler, IClientLogger clientLogger, ILogsStore logsStore, LogPageState logPageState)
        {            
            _appFunctionsHandler = appFunctionsHandler;
            _clientLogger = clientLogger;            
            _logsStore = logsStore;
            _logPageState = logPageState;

            Intialize();
            RegisterEvents();
        }


        /*** public management methods (Initialize)********************************/
        /**************************************************************************/
        private void Intialize()
        {
            // Each task starts when its method is called. AddLogsPartialAsync runs synchronously
            // until its first dispatcher yield.
            var getServiceLogDataTask = _appFunctionsHandler.GetServiceLogDataAsync();
            var initlializeStoreLazyTask = InitlializeStoreLazy();
            var addLogsPartialTask = AddLogsPartialAsync(_logsStore.LogCollection);

            // The combined task is discarded, so the constructor does not wait and nothing here
            // observes its exceptions.
            Task.WhenAll(getServiceLogDataTask, initlializeStoreLazyTask, addLogsPartialTask);
        }


        /*** public management methods (Events)************************************/
        /**************************************************************************/
        private void RegisterEvents()
        {
            _logPageState.SelectedLogTagChanged += OnSelectedLogTagChanged;
            // Level changes reuse the tag handler because both refilter with the same three
            // current settings.
            _logPageState.SelectedLogLevelChanged += OnSelectedLogTagChanged;
            _logPageState.SelectedMaxRowsChanged += OnSelectedMaxRowsChanged;
            _logsStore.LogCollection.CollectionChanged += OnCollectionChanged;            
        }

        private void UnregisterEvents()
        {
            _logPageState.SelectedLogTagChanged -= OnSelectedLogTagChanged;
            _logPageState.SelectedLogLevelChanged -= OnSelectedLogTagChanged;
            _logPageState.SelectedMaxRowsChanged -= OnSelectedMaxRowsChanged;
            _logsStore.LogCollection.CollectionChanged -= OnCollectionChanged;
        }

        private void OnSelectedMaxRowsChanged()
        {            
            _logsStore.FilterCollection(_logPageState.SelectedLogTag, (int)_logPageState.SelectedMaxRows, _logPageState.SelectedLogLevel);
        }

        private void OnSelectedLogTagChanged()
        {            
            _logsStore.FilterCollection(_logPageState.SelectedLogTag, (int)_logPageState.SelectedMaxRows, _logPageState.SelectedLogLevel);
        }


        /*** public management methods ********************************************/
        /**************************************************************************/
        private async Task AddLogsPartialAsync(IEnumerable<LogDTO> logs)
        {
            try
            {
                // Clearing first makes this a full rebuild rather than an append.
                _currentLog.Clear();

                int count = 0;
                foreach (var log in logs)
                {       
                    _currentLog.Add(log.AsString());
                    // Count is checked before it is incremented, so the first yield comes after
                    // the 101st line and later yields come every 100 lines. ContextIdle lets
                    // rendering and input run between batches.
                    if (count == MAX_LIST_COUNT)
                    {
                        count = 0;
                        await System.Windows.Threading.Dispatcher.Yield(System.Windows.Threading.DispatcherPriority.ContextIdle);
                    }
                    count++;
                }
            }
            catch { /* Ignored */ }
            finally
            {
                // Refilters even when copying threw, so the store reflects the current tag, rows
                // and level settings.
                _logsStore.FilterCollection(_logPageState.SelectedLogTag, (int)_logPageState.SelectedMaxRows, _logPageState.SelectedLogLevel);
            }
        }

        /// <summary>
        /// Formats every entry returned by the store's GetLogCollection and returns a new list each
        /// call.
        /// </summary>
        public List<string> GetCompleteLog()
        {
            List<string> _log = new();

            foreach (var log in _logsStore.GetLogCollection())
            {                
                _log.Add(log.AsString());
            }

            return _log;
        }
        /// <summary>
        /// Unlike GetCompleteLog, this enumerates LogCollection, the same collection that feeds the
        /// display.
        /// </summary>
        public List<string> GetCompleteLogFiltered()
        {
            List<string> _log = new();

            foreach (var log in _logsStore.LogCollection)
            {                
                _log.Add(log.AsString());
            }

            return _log;
        }


        private void OnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // A Reset carries no item details, so the whole list is rebuilt from the store. This
            // path does not trim to SelectedMaxRows.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                _currentLog.Clear();
                foreach (var log in _logsStore.LogCollection)
                {
                    _currentLog.Add(log.AsString());
                }
            }
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                // Add events without items are ignored.
                if (e.NewItems == null) return;                
                foreach (var item in e.NewItems)
                {
                    AddItem(item);
                }
            }

        }

        private void AddItem(object item)
        {
            if (item is LogDTO log)
            {
                _currentLog.Add(log.AsString());
                // Keeps the list within SelectedMaxRows by dropping the oldest line. For example,
                // with 500 rows the 501st line removes index 0. One line is removed per added
                // item.
                if (_currentLog.Count > (int)_logPageState.SelectedMaxRows)
                {
                    _currentLog.RemoveAt(0);
                }
            }
        }

        /*** public override methods ********************************************/
        /**************************************************************************/
        public override void Dispose()
        {
            // Unsubscribing first keeps store events from refilling the list after it is cleared.
            UnregisterEvents();
            _currentLog.Clear();
            base.Dispose();
        }
    }
}
