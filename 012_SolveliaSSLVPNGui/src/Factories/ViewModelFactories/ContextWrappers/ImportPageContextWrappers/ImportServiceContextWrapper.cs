/*
 * Bundles the application store, the import page state and the connection store for the import
 * service; the constructor stores each argument, unchecked, in a public field.
 */
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.ImportPageContextWrappers;

internal class ImportServiceContextWrapper
{
    public ApplicationStore ApplicationStore;
    public ImportPageState ImportPageState;
    public IConnectionStore ConnectionStore;

    public ImportServiceContextWrapper(ApplicationStore applicationStore, ImportPageState importPageState, IConnectionStore connectionStore)
    {
        ApplicationStore = applicationStore;
        ImportPageState = importPageState;
        ConnectionStore = connectionStore;
    }
}
