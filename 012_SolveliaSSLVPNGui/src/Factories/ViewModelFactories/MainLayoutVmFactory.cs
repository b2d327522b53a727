/*
 * Builds the main layout's header and left menu. Both resolve ApplicationStore from the same
 * provider, so they share one store whenever it is registered as a shared instance.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;
using Solvelia.SSLVPN.Gui.Layouts;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories;

internal static class MainLayoutVmFactory
{
    public static HeaderControlVm CreateHeaderControlVm(IServiceProvider serviceProvider)
    {
        // The header also gets the logger factory, an update command and a hide command, all from
        // the provider.
        return new HeaderControlVm(
            serviceProvider.GetRequiredService<ILoggerFactory>(),
            serviceProvider.GetRequiredService<ApplicationStore>(),
            UpdateCommandFactory.CreateExecuteUpdateCommand(serviceProvider),
            CloseCommandFactory.CreateHideCommand(serviceProvider)
        );
    }

    public static LeftMenuControlVm CreateLeftMenuControlVm(IServiceProvider serviceProvider)
    {
        return new LeftMenuControlVm(
            serviceProvider.GetRequiredService<ApplicationStore>(),
            MainLayoutContextWrapperFactory.CreateMainLayoutNavigationContextWrapper(serviceProvider)
        );
    }
}
