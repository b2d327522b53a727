/*
 * Two holders for the log page: one keeps the option lists for level, tag and row count, the other
 * keeps the copy and export commands.
 */
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Pages.Logging;
using System.Collections.Generic;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.LogPageContextWrappers;

internal class LogPageCollectionContextWrapper
{
    /// <summary>
    /// Typed as IList rather than IEnumerable, so consumers can index or modify these lists, and
    /// any change is seen by every holder of the same list.
    /// </summary>
    public IList<string> LogLevelList;
    public IList<string> LogTagList;
    public IList<string> LogRowCountList;

    public LogPageCollectionContextWrapper(IList<string> logLevelList, IList<string> logTagList, IList<string> logRowCountList)
    {
        LogLevelList = logLevelList;
        LogTagList = logTagList;
        LogRowCountList = logRowCountList;
    }
}

internal class LogPageCommandContextWrapper
{
    /// <summary>
    /// Both copy commands take the scroll viewer's view model, while the export command takes the
    /// whole page's view model.
    /// </summary>
    public CreateCommand<LogsScrollViewerControlVm> CopyAllLogCommand;
    public CreateCommand<LogsScrollViewerControlVm> CopyCurrentLogCommand;
    public CreateCommand<LogsPageVm> ExportLogCommand;

    public LogPageCommandContextWrapper(CreateCommand<LogsScrollViewerControlVm> copyAllLogCommand, CreateCommand<LogsScrollViewerControlVm> copyCurrentLogCommand, CreateCommand<LogsPageVm> exportLogCommand)
    {
        CopyAllLogCommand = copyAllLogCommand;
        CopyCurrentLogCommand = copyCurrentLogCommand;
        ExportLogCommand = exportLogCommand;
    }
}
