/*
 * Builds the context wrappers that editor commands receive, resolving every dependency from the
 * given provider on each call. The store and handler come straight from the container, while the
 * navigators are made through NavigatorFactory and are typed to the home page view model and
 * state.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.EditorCommandContextWrappers;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapperFactories;

public static class EditorCommandContextWrapperFactory
{
    /// <summary>
    /// GetRequiredService throws if the store or the handler is not registered, so a misconfigured
    /// container fails here rather than inside a running command.
    /// </summary>
    public static EditorCommandConnectionContextWrapper CreateEditorCommandConnectionContextWrapper(IServiceProvider serviceProvider)
    {
        return new EditorCommandConnectionContextWrapper(
            serviceProvider.GetRequiredService<IConnectionStore>(),
            serviceProvider.GetRequiredService<IConnectionHandler>()
        );
    }

    public static EditorCommandErrorModalContextWrapper CreateEditorCommandErrorModalContextWrapper(IServiceProvider serviceProvider)
    {
        return new EditorCommandErrorModalContextWrapper(
            serviceProvider.GetRequiredService<HomePageState>(),
            NavigatorFactory.CreateOpenErrorModalNavigator<HomePageVm, HomePageState>(serviceProvider)
        );
    }

    public static EditorCommandContextExportContextWrapper CreateEditorCommandContextExportContextWrapper(IServiceProvider serviceProvider)
    {
        // The export navigator is fixed to PinCreationTypes.Submit, so callers cannot pick another
        // PIN creation mode here.
        return new EditorCommandContextExportContextWrapper(
            NavigatorFactory.CreateMinToMaxSizeNavigator<HomePageVm>(serviceProvider),
            NavigatorFactory.CreateExportWithPinModalControlNavigator(serviceProvider, PinCreationTypes.Submit)
        );
    }
}
