namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories;

using Commands;
using Delegates;
using Microsoft.Extensions.DependencyInjection;
using Pages.Settings.SettingsTabs;
using States;

/// <summary>
///  CommandFactory for SettingsCommands
/// </summary>
internal static class SettingsCommandFactory
{
    /// <summary>
    /// Creates navigate command to <see cref="GeneralTabControlVm"/>.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns><see cref="Create"/></returns>
    public static CreateCommand CreateSettingsGeneralTabNavigateCommand(IServiceProvider serviceProvider)
    {
        // The lambda defers all resolution, so nothing is taken from serviceProvider until the
        // returned delegate runs. Every run builds a fresh navigator and NavigateCommand for the
        // general tab on SettingsPageState.
        return new CreateCommand(() => new NavigateCommand(NavigatorFactory.CreateTabNavigator<GeneralTabControlVm, SettingsPageState>(serviceProvider)));
    }

    /// <summary>
    /// Creates navigate command to <see cref="ConnectionsTabControlVm"/>.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns><see cref="Create"/></returns>
    public static CreateCommand CreateSettingsConnectionsTabNavigateCommand(IServiceProvider serviceProvider)
    {
        // This follows the general tab pattern. Only the tab view model type differs.
        return new CreateCommand(() => new NavigateCommand(NavigatorFactory.CreateTabNavigator<ConnectionsTabControlVm, SettingsPageState>(serviceProvider)));
    }

    /// <summary>
    /// Creates navigate command to <see cref="AppearanceTabControlVm"/>.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns><see cref="Create"/></returns>
    public static CreateCommand CreateSettingsAppearanceTabNavigateCommand(IServiceProvider serviceProvider)
    {
        // This is the same CreateTabNavigator path bound to SettingsPageState, targeting the
        // appearance tab.
        return new CreateCommand(() => new NavigateCommand(NavigatorFactory.CreateTabNavigator<AppearanceTabControlVm, SettingsPageState>(serviceProvider)));
    }

    /// <summary>
    /// Creates navigate command to <see cref="AdministrationTabControlVm"/>.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns><see cref="Create"/></returns>
    public static CreateCommand CreateSettingsAdministrationTabNavigateCommand(IServiceProvider serviceProvider)
    {
        // Unlike the other tabs, this one is built through CreateAdministrationTabNavigator, not
        // CreateTabNavigator. Switching it to the common helper changes which navigator the tab
        // receives.
        return new CreateCommand(() => new NavigateCommand(NavigatorFactory.CreateAdministrationTabNavigator<AdministrationTabControlVm, SettingsPageState>(serviceProvider)));
    }

    /// <summary>
    /// Creates a new <see cref="Create"/>
    /// </summary>
    /// <param name="serviceProvider"></param>
    /// <returns><see cref="Create"/></returns>
    public static CreateCommand CreateApplyPreventDnsLeaksOptionCommand(IServiceProvider serviceProvider)
    {
        // SettingsPageState is resolved only when the delegate runs, and GetRequiredService throws
        // InvalidOperationException if it is not registered. The command also receives a
        // close-modal navigator bound to the same SettingsPageState.
        return new CreateCommand(() => new ApplyPreventDnsLeaksOptionCommand(serviceProvider.GetRequiredService<SettingsPageState>(), NavigatorFactory.CreateCloseModalNavigator<SettingsPageState>(serviceProvider)));
    }

    /// <summary>
    /// Creates navigate command to <see cref="PortableGeneralTabControlVm"/>.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns><see cref="Create"/></returns>
    public static CreateCommand CreateSettingsPortableGeneralTabNavigateCommand(IServiceProvider serviceProvider)
    {
        // The portable tabs use the same CreateTabNavigator path and the same SettingsPageState as
        // the installed tabs.
        return new CreateCommand(() => new NavigateCommand(NavigatorFactory.CreateTabNavigator<PortableGeneralTabControlVm, SettingsPageState>(serviceProvider)));
    }

    /// <summary>
    /// Creates navigate command to <see cref="PortableAppearanceTabControlVm"/>.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns><see cref="Create"/></returns>
    public static CreateCommand CreateSettingsPortableAppearanceTabNavigateCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() => new NavigateCommand(NavigatorFactory.CreateTabNavigator<PortableAppearanceTabControlVm, SettingsPageState>(serviceProvider)));
    }
}
