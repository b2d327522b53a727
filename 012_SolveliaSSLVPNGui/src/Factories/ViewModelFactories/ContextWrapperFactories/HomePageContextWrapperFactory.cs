using Microsoft.Extensions.DependencyInjection;

using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.HomePageContextWrappers;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;

/// <summary>
/// Factory class for creating context wrappers used by the HomePage.
/// </summary>
static class HomePageContextWrapperFactory
{
    /// <summary>
    /// Creates a new instance of the HomePageStoreContextWrapper class.
    /// </summary>
    /// <param name="serviceProvider">The service provider used to resolve dependencies.</param>
    /// <returns>A new instance of the HomePageStoreContextWrapper class.</returns>
    public static HomePageStoreContextWrapper CreateHomePageStoreContextWrapper(IServiceProvider serviceProvider)
    {
        // Both dependencies come from the container, so whether this wrapper shares them with
        // other screens depends on their registered lifetime, not on this factory.
        // GetRequiredService throws if either is unregistered.
        return new HomePageStoreContextWrapper(
            serviceProvider.GetRequiredService<IConnectionStore>(),
            serviceProvider.GetRequiredService<ApplicationStore>()
        );
    }

    /// <summary>
    /// Creates a new instance of the HomePageStateContextWrapper class.
    /// </summary>
    /// <param name="serviceProvider">The service provider used to resolve dependencies.</param>
    /// <returns>A new instance of the HomePageStateContextWrapper class with the specified state and navigator.</returns>
    public static HomePageStateContextWrapper CreateHomePageStateContextWrapper(IServiceProvider serviceProvider)
    {
        // The error navigator is built fresh on each call; only the state instance is resolved, so
        // its sharing follows the container registration.
        return new HomePageStateContextWrapper(
            serviceProvider.GetRequiredService<HomePageState>(),
            NavigatorFactory.CreateOpenErrorModalNavigator<HomePageVm, HomePageState>(serviceProvider)
        );
    }

    /// <summary>
    /// Creates a new instance of the HomePageCommandContextWrapper class with the specified service provider.
    /// </summary>
    /// <param name="serviceProvider">The service provider used to resolve dependencies.</param>
    /// <returns>A new instance of the HomePageCommandContextWrapper class.</returns>
    public static HomePageCommandContextWrapper CreateHomePageCommandContextWrapper(IServiceProvider serviceProvider)
    {
        // Every call produces new command instances. The argument order must match the wrapper's
        // constructor, since all four share the same command type and a swap would still compile.
        return new HomePageCommandContextWrapper(
            HomePageCommandFactory.CreateConnectCommand(serviceProvider),
            HomePageCommandFactory.CreateDisconnectCommand(serviceProvider),
            HomePageCommandFactory.CreateCollapseCommand(serviceProvider),
            HomePageCommandFactory.CreateExpandCommand(serviceProvider)
        );
    }

    /// <summary>
    /// Creates a new instance of the HomePageContextMenuCommandContextWrapper class with the specified service provider and base view model.
    /// </summary>
    /// <param name="serviceProvider">The service provider used to resolve dependencies.</param>
    /// <param name="vmBase">The base view model.</param>
    /// <returns>A new instance of the HomePageContextMenuCommandContextWrapper class.</returns>
    public static HomePageContextMenuCommandContextWrapper CreateHomePageContextMenuCommandContextWrapper(IServiceProvider serviceProvider, VmBase vmBase)
    {
        // Positional order matters here: many arguments share a command type, so a reordering
        // would compile and silently bind a menu entry to the wrong action. The view model is
        // passed only to the export, SSID and IP exclusion commands; the literal true is forwarded
        // to the SSID exclusion factory unexplained. The export-all and multi-delete commands are
        // typed to the home page state.
        return new HomePageContextMenuCommandContextWrapper(
            HomePageCommandFactory.CreateContextConnectComand(serviceProvider),
            HomePageCommandFactory.CreateContextDisconnectComand(serviceProvider),
            HomePageCommandFactory.CreateContextEditCredentialsCommand(serviceProvider),
            HomePageCommandFactory.CreateContextDeleteCredentialsCommand(serviceProvider),
            HomePageCommandFactory.CreateContextShowDetailsCommand(serviceProvider),
            HomePageCommandFactory.CreateContextDeleteCommand(serviceProvider),
            HomePageCommandFactory.CreateContextDiagnosisCommand(serviceProvider),
            HomePageCommandFactory.CreateContextEditConnectionCommand(serviceProvider),
            EditorCommandFactory.CreateContextNavigateToLogsCommand(serviceProvider),
            EditorCommandFactory.CreateContextExportCommand(serviceProvider, vmBase),
            HomePageCommandFactory.CreateContextExcludeSSIDCommand(serviceProvider, vmBase, true),
            HomePageCommandFactory.CreateContextExcludeIPsCommand(serviceProvider, vmBase),
            HomePageCommandFactory.CreateContextAddPinCommand(serviceProvider),
            HomePageCommandFactory.CreateContextDeletePinCommand(serviceProvider),
            HomePageCommandFactory.CreateContextRenameConnectionCommand(serviceProvider),
            EditorCommandFactory.CreateContextExportAllCommand<HomePageState>(serviceProvider),
            EditorCommandFactory.CreateContextMultiDeleteCommand<HomePageState>(serviceProvider)
        );
    }

    /// <summary>
    /// Creates a new instance of the HomePageSelectedContextWrapper class with the specified connection object and ViewModelBase.
    /// </summary>
    /// <param name="connectionObject">The connection object.</param>
    /// <param name="vmBase">The ViewModelBase.</param>
    /// <returns>A new instance of the HomePageSelectedContextWrapper class.</returns>
    public static HomePageSelectedContextWrapper CreateHomePageSelectedContextWrapper(ConnectionObject connectionObject, VmBase vmBase)
    {
        // No container lookup happens here, so the caller owns both the connection object and the
        // view model it passes in.
        return new HomePageSelectedContextWrapper(connectionObject, vmBase);
    }
}
