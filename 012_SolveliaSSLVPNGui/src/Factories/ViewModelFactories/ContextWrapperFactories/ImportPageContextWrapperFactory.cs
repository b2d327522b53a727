/*
 * Bundles the import service's dependencies into one context wrapper: the application store, the
 * import page state and the connection store, all resolved from the service provider.
 */
using Microsoft.Extensions.DependencyInjection;

using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.ImportPageContextWrappers;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;

static class ImportPageContextWrapperFactory
{
    public static ImportServiceContextWrapper CreateImportServiceContextWrapper(IServiceProvider serviceProvider)
    {
        // GetRequiredService throws when a type is not registered, so a missing registration fails
        // here.
        return new ImportServiceContextWrapper(
            serviceProvider.GetRequiredService<ApplicationStore>(),
            serviceProvider.GetRequiredService<ImportPageState>(),
            serviceProvider.GetRequiredService<IConnectionStore>()
        );
    }
}
