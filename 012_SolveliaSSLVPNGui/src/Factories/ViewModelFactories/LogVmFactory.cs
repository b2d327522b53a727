/*
 * Builds the log page view model through two methods that pass identical arguments: the page state
 * and scroll viewer control resolved from the provider, a collection wrapper built without it, a
 * command wrapper, and an error modal navigator.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;
using Solvelia.SSLVPN.Gui.Pages.Logging;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories;

internal static class LogVmFactory
{
    public static LogsPageVm CreateLogsPageVm(IServiceProvider serviceProvider)
    {
        return new LogsPageVm(
            serviceProvider.GetRequiredService<LogPageState>(),
            serviceProvider.GetRequiredService<LogsScrollViewerControlVm>(),
            LogPageContextWrapperFactory.CreateLogPageCollectionContextWrapper(),
            LogPageContextWrapperFactory.CreateLogPageCommandContextWrapper(serviceProvider),
            NavigatorFactory.CreateOpenErrorModalNavigator<LogsPageVm, LogPageState>(serviceProvider)
        );
    }

    public static LogsPageVm CreatePortableLogsPageVm(IServiceProvider serviceProvider)
    {
        // Same constructor arguments, in the same order, as CreateLogsPageVm.
        return new LogsPageVm(
            serviceProvider.GetRequiredService<LogPageState>(),
            serviceProvider.GetRequiredService<LogsScrollViewerControlVm>(),
            LogPageContextWrapperFactory.CreateLogPageCollectionContextWrapper(),
            LogPageContextWrapperFactory.CreateLogPageCommandContextWrapper(serviceProvider),
            NavigatorFactory.CreateOpenErrorModalNavigator<LogsPageVm, LogPageState>(serviceProvider)
        );
    }
}
