/*
 * Assembles the log page's context wrappers. One holds the selectable lists for log level, tag and
 * row count, and the other holds the copy-all, copy-current and export commands built from the
 * service provider.
 */
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.LogPageContextWrappers;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;

static class LogPageContextWrapperFactory
{
    public static LogPageCollectionContextWrapper CreateLogPageCollectionContextWrapper()
    {
        // Takes no service provider because the collection factory calls are made without one.
        return new LogPageCollectionContextWrapper(
           CollectionFactory.CreateLogLevelList(),
           CollectionFactory.CreateLogTagList(),
           CollectionFactory.CreateLogRowCountList()
       );
    }

    public static LogPageCommandContextWrapper CreateLogPageCommandContextWrapper(IServiceProvider serviceProvider)
    {
        return new LogPageCommandContextWrapper(
           LogCommandFactory.CreateCopyAllLogsCommand(serviceProvider),
           LogCommandFactory.CreateCopyCurrentLogsCommand(serviceProvider),
           LogCommandFactory.CreateExportLogCommand(serviceProvider)
       );
    }
}
