/*
 * Public holder pairing the connection store and the application store for the main window; unlike
 * the other wrappers it exposes settable properties, which the constructor assigns.
 */
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MainWindowContextWrappers;

public class MainWindowStoreContextWrapper
{
    public MainWindowStoreContextWrapper(IConnectionStore connectionsStore, ApplicationStore applicationStore)
    {
        ConnectionStore = connectionsStore;
        ApplicationStore = applicationStore;
    }

    public IConnectionStore ConnectionStore { get; set; }
    public ApplicationStore ApplicationStore { get; set; }
}
