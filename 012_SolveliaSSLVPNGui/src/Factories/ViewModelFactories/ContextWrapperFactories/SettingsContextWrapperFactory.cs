using Microsoft.Extensions.DependencyInjection;

using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.SettingsContextWrappers;
using Solvelia.SSLVPN.Gui.Pages.Settings;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;

/// <summary>
/// Factory class for creating context wrappers associated with settings.
/// </summary>
static class SettingsContextWrapperFactory
{
    /// <summary>
    /// Creates a new instance of the <see cref="SettingsPageStateContextWrapper"/> class.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns>A new instance of the <see cref="SettingsPageStateContextWrapper"/> class.</returns>
    public static SettingsPageStateContextWrapper CreateSettingsPageStateContextWrapper(IServiceProvider serviceProvider)
    {
        // Pairs the settings state with an error navigator typed to the settings page.
        return new SettingsPageStateContextWrapper(
            serviceProvider.GetRequiredService<SettingsPageState>(),
            NavigatorFactory.CreateOpenErrorModalNavigator<SettingsPageVm, SettingsPageState>(serviceProvider)
        );
    }
}
