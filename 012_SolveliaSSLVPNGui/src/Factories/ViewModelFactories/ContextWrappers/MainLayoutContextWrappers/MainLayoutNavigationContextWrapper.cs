/*
 * Holds one navigator for each of the seven main-layout destinations, for the layout's view model
 * to use.
 */
using Solvelia.SSLVPN.Gui.Navigators;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MainLayoutContextWrappers;

internal class MainLayoutNavigationContextWrapper
{
    public INavigator HomeNavigator;
    public INavigator ImportNavigator;
    public INavigator LogNavigator;
    public INavigator GuidedNavigator;
    public INavigator SettingsNavigator;
    public INavigator AboutNavigator;
    public INavigator CloudNavigator;

    /// <summary>
    /// The parameter logsNavigator is stored as LogNavigator; all seven parameters share one type,
    /// so callers must keep this order.
    /// </summary>
    public MainLayoutNavigationContextWrapper(INavigator homeNavigator, INavigator importNavigator, INavigator logsNavigator, INavigator guidedNavigator, INavigator settingsNavigator, INavigator aboutNavigator, INavigator cloudNavigator)
    {
        HomeNavigator = homeNavigator;
        ImportNavigator = importNavigator;
        LogNavigator = logsNavigator;
        GuidedNavigator = guidedNavigator;
        SettingsNavigator = settingsNavigator;
        AboutNavigator = aboutNavigator;
        CloudNavigator = cloudNavigator;
    }
}
