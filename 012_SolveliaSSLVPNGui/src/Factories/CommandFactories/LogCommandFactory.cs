/*
 * Supplies delegates that build the log page's copy-all, copy-current and export commands. The
 * copy-all and export commands get the database handler and the log page state. The copy-current
 * command gets the log page state and the scroll viewer model passed in. All three receive a
 * navigator that opens an error modal over the logs page, and it is created anew on each
 * invocation.
 */
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Gui.Commands.Logging;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Pages.Logging;
using Solvelia.SSLVPN.Gui.States;
using System;

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories;

internal static class LogCommandFactory
{
    public static CreateCommand<LogsScrollViewerControlVm> CreateCopyAllLogsCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<LogsScrollViewerControlVm>((logsScrollViewerControlVm, exception)
            => new CopyLogToClipboardCommand(
                serviceProvider.GetRequiredService<IDatabaseHandler>(),
                serviceProvider.GetRequiredService<LogPageState>(),
                NavigatorFactory.CreateOpenErrorModalNavigator<LogsPageVm, LogPageState>(serviceProvider),
                exception));
    }

    /// <summary>
    /// Unlike the copy-all delegate, this one passes the scroll viewer model to its command and
    /// gives it no database handler, so that command works from the control's data.
    /// </summary>
    public static CreateCommand<LogsScrollViewerControlVm> CreateCopyCurrentLogsCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<LogsScrollViewerControlVm>((logsScrollViewerControlVm, exception)
            => new CopyFilteredLogToClipboardCommand(
                serviceProvider.GetRequiredService<LogPageState>(),
                logsScrollViewerControlVm,
                NavigatorFactory.CreateOpenErrorModalNavigator<LogsPageVm, LogPageState>(serviceProvider),
                exception));
    }

    /// <summary>
    /// Gets the same dependencies as the copy-all command; only the type of command created
    /// differs.
    /// </summary>
    public static CreateCommand<LogsPageVm> CreateExportLogCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<LogsPageVm>((logsPageVm, exception)
            => new ExportLogCommand(
                serviceProvider.GetRequiredService<IDatabaseHandler>(),
                serviceProvider.GetRequiredService<LogPageState>(),
                NavigatorFactory.CreateOpenErrorModalNavigator<LogsPageVm, LogPageState>(serviceProvider),
                exception));
    }
}
