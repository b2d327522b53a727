/*
 * Builds the tray icon context menu view model by combining a command wrapper, the connection and
 * application stores, a tray-specific error navigator and the home page state. Everything is
 * resolved from or built with the given service provider.
 */
using Microsoft.Extensions.DependencyInjection;

using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.TrayIcon;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories
{
    internal static class TrayIconVmFactory
    {
        public static CustomTrayIconContextMenuVm CreateCustomTrayIconContextMenuVm(IServiceProvider serviceProvider)
        {
            // TrayIconContextWrapperFactory and NavigatorFactory build a new wrapper and a new
            // error navigator on each call. The stores and HomePageState come from the container,
            // and GetRequiredService throws if any of them is missing.
            return new CustomTrayIconContextMenuVm(TrayIconContextWrapperFactory.CreateTrayIconCommandContextWrapper(serviceProvider),
                serviceProvider.GetRequiredService<Core.Stores.IConnectionStore>(), serviceProvider.GetRequiredService<ApplicationStore>(),
                NavigatorFactory.CreateTrayIconErrorNavigator(serviceProvider), serviceProvider.GetRequiredService<HomePageState>());
        }
    }
}
