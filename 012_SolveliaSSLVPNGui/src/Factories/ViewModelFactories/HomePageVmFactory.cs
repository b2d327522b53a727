/*
 * Builds the home page view model and the controls under it: the connection list, its empty
 * placeholder, one item per connection, the selected connection panel, a details panel and the
 * per-connection context menu. Store, state and command context wrappers are created anew for each
 * view model from the provider. The list and selected panels get factory lambdas that capture the
 * provider, so items and context menus are built later from a ConnectionObject the view model
 * passes in.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories;

internal static class HomePageVmFactory
{
    public static HomePageVm CreateHomePageVm(IServiceProvider serviceProvider)
    {
        return new HomePageVm(
            HomePageContextWrapperFactory.CreateHomePageStoreContextWrapper(serviceProvider),
            HomePageContextWrapperFactory.CreateHomePageStateContextWrapper(serviceProvider),
            NavigatorFactory.CreateSelectedConnectionNavigator(serviceProvider),
            NavigatorFactory.CreateConnectionsCollectionNavigator(serviceProvider),
            NavigatorFactory.CreateConnectionsDetailsNavigator(serviceProvider),
            InformationCommandFactory.CreateOpenPrivacyPolicyCommand(serviceProvider)
        );
    }

    public static ConnectionsScrollViewerControlVm CreateConnectionsScrollViewerControlVm(IServiceProvider serviceProvider)
    {
        // The empty placeholder is built once, eagerly; item view models come from the lambda, one
        // call per ConnectionObject. The search command is created without the provider.
        return new ConnectionsScrollViewerControlVm(
            HomePageContextWrapperFactory.CreateHomePageStoreContextWrapper(serviceProvider),
            HomePageContextWrapperFactory.CreateHomePageStateContextWrapper(serviceProvider),
            CreateEmptyConnectionControlVm(serviceProvider),
            (ConnectionObject connectionObject) => { return CreateConnectionItemControlVm(serviceProvider, connectionObject); },
            HomePageCommandFactory.CreateSearchCommand()
        );
    }

    public static SelectedConnectionVm CreateSelectedConnectionVm(IServiceProvider serviceProvider)
    {
        // The lambda receives (connection, vmbase) and passes them on in
        // CreateConnectionContextMenuControlVm's (vmBase, connectionObject) order.
        return new SelectedConnectionVm(
            HomePageContextWrapperFactory.CreateHomePageStoreContextWrapper(serviceProvider),
            HomePageContextWrapperFactory.CreateHomePageStateContextWrapper(serviceProvider),
            (connection, vmbase) => { return CreateConnectionContextMenuControlVm(serviceProvider, vmbase, connection); },
            HomePageContextWrapperFactory.CreateHomePageCommandContextWrapper(serviceProvider)
        );
    }

    public static ConnectionDetailsControlVm CreateConnectionDetailsControlVm(IServiceProvider serviceProvider, ConnectionObject connectionObject)
    {
        // Bound to one ConnectionObject passed by the caller, so each details panel shows a single
        // connection.
        return new ConnectionDetailsControlVm(
            HomePageContextWrapperFactory.CreateHomePageStoreContextWrapper(serviceProvider),
            connectionObject,
            HomePageCommandFactory.CreateCloseDetailsCommand(serviceProvider)
        );
    }


    public static EmptyConnectionControlVm CreateEmptyConnectionControlVm(IServiceProvider serviceProvider)
    {
        return new EmptyConnectionControlVm(HomePageCommandFactory.CreateImportPageNavigateCommand(serviceProvider));
    }

    public static ConnectionItemControlVm CreateConnectionItemControlVm(IServiceProvider serviceProvider, ConnectionObject connectionObject)
    {
        // Each item resolves IConnectionStore directly and gets the same context-menu lambda shape
        // as the selected panel, so menus from both places are built by one method.
        return new ConnectionItemControlVm(
            serviceProvider.GetRequiredService<IConnectionStore>(),
            connectionObject,
            (connection, vmbase) => { return CreateConnectionContextMenuControlVm(serviceProvider, vmbase, connection); });
    }

    public static ConnectionContextMenuControlVm CreateConnectionContextMenuControlVm(IServiceProvider serviceProvider,
        VmBase vmBase, ConnectionObject connectionObject)
    {
        // The selected wrapper pairs the connection with the view model that opened the menu, and
        // the command wrapper also receives that view model.
        return new ConnectionContextMenuControlVm(
            serviceProvider.GetRequiredService<IConnectionHandler>(),
            HomePageContextWrapperFactory.CreateHomePageStoreContextWrapper(serviceProvider),
            HomePageContextWrapperFactory.CreateHomePageStateContextWrapper(serviceProvider),
            HomePageContextWrapperFactory.CreateHomePageSelectedContextWrapper(connectionObject, vmBase),
            HomePageContextWrapperFactory.CreateHomePageContextMenuCommandContextWrapper(serviceProvider, vmBase)
        );
    }
}
