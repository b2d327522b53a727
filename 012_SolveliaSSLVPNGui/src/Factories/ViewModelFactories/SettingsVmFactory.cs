/*
 * Builds the settings page view models from the dependency injection container, in a standard and
 * a portable variant. Each page method builds a tab control view model and a tab navigator, then
 * wraps them with the SettingsPageState in a SettingsPageVm. The portable variant swaps in
 * portable general and appearance tabs, plus an IPortableStore dependency, and shares the
 * connections and administration tab commands with the standard one. GetRequiredService throws
 * InvalidOperationException when a service is not registered, so every type resolved here must be
 * registered before these methods run.
 */
using Microsoft.Extensions.DependencyInjection;

using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.Settings;
using Solvelia.SSLVPN.Gui.Pages.Settings.SettingsTabs;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories
{
    internal static class SettingsVmFactory
    {
        /// <summary>
        ///     Creates a <see cref="SettingsPageVm" /> with the <see cref="IServiceProvider" />
        /// </summary>
        public static SettingsPageVm CreateSettingsPageVm(IServiceProvider serviceProvider)
        {
            // SettingsPageState is resolved here and again inside CreateSettingsTabControlVm. The
            // page and its tab control share one instance only if the container registers that
            // state with a single-instance lifetime. The type arguments give NavigatorFactory the
            // tab view-model type and the state type.
            return new SettingsPageVm(serviceProvider.GetRequiredService<SettingsPageState>(),
                CreateSettingsTabControlVm(serviceProvider), NavigatorFactory.CreateTabNavigator<GeneralTabControlVm, SettingsPageState>(serviceProvider));
        }

        /// <summary>
        /// Same assembly as CreateSettingsPageVm, but with the portable tab control and a navigator
        /// typed on PortableGeneralTabControlVm. Mixing the standard tab control with the portable
        /// navigator would compile without complaint.
        /// </summary>
        public static SettingsPageVm CreatePortableSettingsPageVm(IServiceProvider serviceProvider)
        {
            return new SettingsPageVm(serviceProvider.GetRequiredService<SettingsPageState>(),
                CreatePortableSettingsTabControlVm(serviceProvider),
                NavigatorFactory.CreateTabNavigator<PortableGeneralTabControlVm, SettingsPageState>(serviceProvider));
        }
        /// <summary>
        /// Each call asks SettingsCommandFactory for four fresh navigation commands and passes them
        /// in constructor order: general, connections, appearance, administration.
        /// </summary>
        public static SettingsTabControlVm CreateSettingsTabControlVm(IServiceProvider serviceProvider)
        {
            return new SettingsTabControlVm(serviceProvider.GetRequiredService<SettingsPageState>(),
                SettingsCommandFactory.CreateSettingsGeneralTabNavigateCommand(serviceProvider),
                SettingsCommandFactory.CreateSettingsConnectionsTabNavigateCommand(serviceProvider),
                SettingsCommandFactory.CreateSettingsAppearanceTabNavigateCommand(serviceProvider),
                SettingsCommandFactory.CreateSettingsAdministrationTabNavigateCommand(serviceProvider));
        }

        /// <summary>
        /// The second and fourth arguments are the same connections and administration commands the
        /// standard variant uses. Only the first and third are portable versions, and the
        /// constructor order must stay general, connections, appearance, administration.
        /// </summary>
        public static SettingsTabControlVm CreatePortableSettingsTabControlVm(IServiceProvider serviceProvider)
        {
            return new SettingsTabControlVm(serviceProvider.GetRequiredService<SettingsPageState>(),
                SettingsCommandFactory.CreateSettingsPortableGeneralTabNavigateCommand(serviceProvider),
                SettingsCommandFactory.CreateSettingsConnectionsTabNavigateCommand(serviceProvider),
                SettingsCommandFactory.CreateSettingsPortableAppearanceTabNavigateCommand(serviceProvider),
                SettingsCommandFactory.CreateSettingsAdministrationTabNavigateCommand(serviceProvider));
        }

        /// <summary>
        /// The settings context wrapper is built new on each call through
        /// SettingsContextWrapperFactory. How the state and navigator inside it are shared depends
        /// on the container registrations.
        /// </summary>
        public static GeneralTabControlVm CreateGeneralTabControlVm(IServiceProvider serviceProvider)
        {
            return new GeneralTabControlVm(serviceProvider.GetRequiredService<Core.IAppFunctionsHandler>(),
                serviceProvider.GetRequiredService<Core.IAppSettingsHandler>(),
                serviceProvider.GetRequiredService<Stores.ApplicationStore>(),
                SettingsContextWrapperFactory.CreateSettingsPageStateContextWrapper(serviceProvider));
        }

        public static AppearanceTabControlVm CreateAppearanceTabControlVm(IServiceProvider serviceProvider)
        {
            return new AppearanceTabControlVm(serviceProvider.GetRequiredService<Core.IAppSettingsHandler>(),
                serviceProvider.GetRequiredService<Stores.ApplicationStore>(),
                CollectionFactory.CreateLanguageList);
        }

        /// <summary>
        /// Takes IPortableStore first, then the same handlers, store and settings wrapper as
        /// CreateGeneralTabControlVm, in that order.
        /// </summary>
        public static PortableGeneralTabControlVm CreatePortableGeneralTabControlVm(IServiceProvider serviceProvider)
        {
            return new PortableGeneralTabControlVm(serviceProvider.GetRequiredService<Core.Stores.IPortableStore>(),
                serviceProvider.GetRequiredService<Core.IAppFunctionsHandler>(),
                serviceProvider.GetRequiredService<Core.IAppSettingsHandler>(),
                serviceProvider.GetRequiredService<Stores.ApplicationStore>(),
                SettingsContextWrapperFactory.CreateSettingsPageStateContextWrapper(serviceProvider));
        }

        public static PortableAppearanceTabControlVm CreatePortableAppearanceTabControlVm(IServiceProvider serviceProvider)
        {
            // Like CreateAppearanceTabControlVm, but with IPortableStore first; the language list
            // is again passed as a delegate.
            return new PortableAppearanceTabControlVm(serviceProvider.GetRequiredService<Core.Stores.IPortableStore>(),
                serviceProvider.GetRequiredService<Core.IAppSettingsHandler>(),
                serviceProvider.GetRequiredService<Stores.ApplicationStore>(),
                CollectionFactory.CreateLanguageList);
        }
    }
}
