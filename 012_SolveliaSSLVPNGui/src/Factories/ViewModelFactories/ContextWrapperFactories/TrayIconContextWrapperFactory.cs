/*
 * Builds the tray icon's command wrapper from five commands made by TrayIconCommandFactory: show,
 * hide, connect, disconnect and close. Each command gets the same service provider.
 */
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.TrayIconContextWrappers;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;

static class TrayIconContextWrapperFactory
{
    public static TrayIconCommandContextWrapper CreateTrayIconCommandContextWrapper(IServiceProvider serviceProvider)
    {
        // The commands are passed by position, so their order must follow the wrapper's
        // constructor.
        return new TrayIconCommandContextWrapper(
            TrayIconCommandFactory.CreateTrayIconShowCommand(serviceProvider),
            TrayIconCommandFactory.CreateTrayIconHideCommand(serviceProvider),
            TrayIconCommandFactory.CreateTrayIconConnectComand(serviceProvider),
            TrayIconCommandFactory.CreateTrayIconDisconnectComand(serviceProvider),
            TrayIconCommandFactory.CreateTrayIconCloseCommand(serviceProvider)
        );
    }
}
