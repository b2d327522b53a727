namespace Solvelia.SSLVPN.Gui.Pages.Logging
{
    internal partial class LogsScrollViewerControlVm
    {
        /// <summary>
        /// Fills the client log store at most once per view model; later calls share the first
        /// task.
        /// </summary>
        private Task InitlializeStoreLazy()
        {
            _lazyLogStoreTask ??= new Lazy<Task>(_clientLogger.InitStoreAsync, LazyThreadSafetyMode.ExecutionAndPublication);
            return _lazyLogStoreTask.Value;
        }
    }
}
