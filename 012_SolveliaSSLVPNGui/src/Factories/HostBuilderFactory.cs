/*
 * Registers the GUI's windows, view models, stores and page states with the generic host's
 * dependency-injection container, through extension methods on IHostBuilder that the startup code
 * chains. Each method only queues a ConfigureServices callback, so nothing is created until the
 * built host's provider is first asked for a type. Long-lived objects (main window, stores,
 * states, tray icon menu) are singletons, while page and tab view models are transient and rebuilt
 * on each resolution from the shared singleton states. Most view models come from static factory
 * methods that take the IServiceProvider and pull their own dependencies.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Pages.Cloud;
using Solvelia.SSLVPN.Gui.Pages.Cloud.CloudTabs;
using Solvelia.SSLVPN.Gui.Pages.Guided;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.Pages.Information;
using Solvelia.SSLVPN.Gui.Pages.Information.Tabs;
using Solvelia.SSLVPN.Gui.Pages.Logging;
using Solvelia.SSLVPN.Gui.Pages.Migration;
using Solvelia.SSLVPN.Gui.Pages.Migration.Steps;
using Solvelia.SSLVPN.Gui.Pages.Settings;
using Solvelia.SSLVPN.Gui.Pages.Settings.SettingsTabs;
using Solvelia.SSLVPN.Gui.Pages.TrayIcon;
using Solvelia.SSLVPN.Gui.Layouts;
using Solvelia.SSLVPN.Gui.Pages.Import;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Factories
{
    /// <summary>
    /// Creates known factories
    /// </summary>
    public static class HostBuilderFactory
    {
        /// <summary>
        /// Builds the main window's view model by resolving three Core services plus a context
        /// wrapper from the same provider. GetRequiredService throws InvalidOperationException if
        /// any of those services was never registered. Because the result is registered as a
        /// singleton, this runs at most once per provider, on first resolution.
        /// </summary>
        private static MainWindowVm CreateMainWindowVm(IServiceProvider serviceProvider)
        {
            return new MainWindowVm(
                serviceProvider.GetRequiredService<Core.IAppFunctionsHandler>(),
                serviceProvider.GetRequiredService<Core.ILocalVersionChecker>(),
                serviceProvider.GetRequiredService<Core.IAsyncPipeHandler>(),
                MainWindowContextWrapperFactory.CreateBaseMainWindowContextWrapper(serviceProvider)
            );
        }

        
        /// <summary>
        /// Configures main window and its vm with IHostBuilder
        /// </summary>
        /// <param name="hostBuilder">The "host" builder primary to configure and build <see cref="Microsoft.Extensions.Hosting.IHost"/></param>
        /// <returns><see cref="Microsoft.Extensions.Hosting.IHostBuilder"/></returns>
        public static IHostBuilder ConfigureMainWindow(this IHostBuilder hostBuilder)
        {
            // The lambda is static, so it cannot capture state. The host context argument is not
            // used.
            return hostBuilder.ConfigureServices(static (context, services) =>
            {
                // The method group becomes the Func<IServiceProvider, MainWindowVm> factory. The
                // container calls it lazily and caches the single instance.
                services.AddSingleton<MainWindowVm>(CreateMainWindowVm);
                
                // The window is also a singleton, and its DataContext is the cached MainWindowVm
                // singleton. Any other consumer of MainWindowVm therefore gets the same object the
                // window is bound to.
                services.AddSingleton<MainWindow>(servicesProvider =>
                    new MainWindow
                    {
                        DataContext = servicesProvider.GetRequiredService<MainWindowVm>()
                    });
            });
        }

        /// <summary>
        /// Configures stores with IHostBuilder
        /// </summary>
        /// <param name="hostBuilder">The "host" builder primary to configure and build <see cref="Microsoft.Extensions.Hosting.IHost"/></param>
        /// <returns><see cref="Microsoft.Extensions.Hosting.IHostBuilder"/></returns>
        public static IHostBuilder ConfigureStores(this IHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureServices(static (context, services) =>
            {
                // Registered by type with no factory, so the container picks ApplicationStore's
                // constructor and resolves its parameters itself.
                services.AddSingleton<ApplicationStore>();
            });
        }
     
        /// <summary>
        /// Configures states with <see cref="Microsoft.Extensions.Hosting.IHostBuilder"/>
        /// </summary>
        /// <param name="hostBuilder">The "host" builder primary to configure and build <see cref="Microsoft.Extensions.Hosting.IHost"/></param>
        /// <returns><see cref="Microsoft.Extensions.Hosting.IHostBuilder"/></returns>
        public static IHostBuilder ConfigureStates(this IHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureServices(static (context, services) =>
            {
                // Each state is one shared instance for the provider's lifetime. Transient page
                // view models that take a state all receive that same object, so data held in a
                // state outlives the individual view models that read or change it.
                services.AddSingleton<GuidedPageState>();
                services.AddSingleton<GuidedStepsControlState>();
                services.AddSingleton<HomePageState>();
                services.AddSingleton<NavigatorState>();
                services.AddSingleton<ImportPageState>();
                services.AddSingleton<LogPageState>();
                services.AddSingleton<SettingsPageState>();
                services.AddSingleton<MigrationStepsControlState>();
                services.AddSingleton<InformationPageState>();
                services.AddSingleton<CloudPageState>();
                services.AddSingleton<EditorPageState>();
            });
        }

        /// <summary>
        /// Configures settings tabs with IHostBuilder
        /// </summary>
        /// <param name="hostBuilder">The "host" builder primary to configure and build <see cref="Microsoft.Extensions.Hosting.IHost"/></param>
        /// <returns><see cref="Microsoft.Extensions.Hosting.IHostBuilder"/></returns>
        public static IHostBuilder ConfigureSettingsTabs(this IHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureServices(static (context, services) =>
            {
                // Transient: every resolution runs the factory again and yields a fresh view
                // model.
                services.AddTransient<GeneralTabControlVm>(SettingsVmFactory.CreateGeneralTabControlVm);
                // No factory is given, so the container builds this view model through its
                // constructor. Each parameter type must already be registered, or resolution
                // throws.
                services.AddTransient<ConnectionsTabControlVm>();
                services.AddTransient<AppearanceTabControlVm>(SettingsVmFactory.CreateAppearanceTabControlVm);
                services.AddTransient<AdministrationTabControlVm>();
            });
        }

        /// <summary>
        /// Configures cloud tabs with IHostBuilder
        /// </summary>
        /// <param name="hostBuilder">The "host" builder primary to configure and build <see cref="Microsoft.Extensions.Hosting.IHost"/></param>
        /// <returns><see cref="Microsoft.Extensions.Hosting.IHostBuilder"/></returns>
        public static IHostBuilder ConfigureCloudTabs(this IHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureServices(static (context, services) =>
            {
                // These factories receive the IServiceProvider and return new tab view models, one
                // per resolution. Types without a factory, like those in the settings tabs, rely
                // on constructor injection instead.
                services.AddTransient<GenenralTabControlVm>(CloudVmFactory.CreateConnectionInformationsTabControlVm);
                services.AddTransient<EnrollmentTabControlVm>(CloudVmFactory.CreateEnrollmentInformationsControlVm);
                services.AddTransient<ASCTabControlVm>(CloudVmFactory.CreateASCTabControlVm);
            });
        }

        /// <summary>
        /// Configures information tabs with IHostBuilder
        /// </summary>
        /// <param name="hostBuilder">The "host" builder primary to configure and build <see cref="Microsoft.Extensions.Hosting.IHost"/></param>
        /// <returns><see cref="Microsoft.Extensions.Hosting.IHostBuilder"/></returns>
        public static IHostBuilder ConfigureInformationTabs(this IHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureServices(static (context, services) =>
            {
                // The information page tabs follow the same transient, factory-built pattern as
                // the other tab groups.
                services.AddTransient<InformationTabControlVm>(InformationVmFactory.CreateInformationsTabControlVm);
                services.AddTransient<LicensesTabControlVm>(InformationVmFactory.CreateLicensesTabControlVm);
            });
        }

        /// <summary>
        /// Configures Pages with IHostBuilder
        /// </summary>
        /// <param name="hostBuilder">The "host" builder primary to configure and build <see cref="Microsoft.Extensions.Hosting.IHost"/></param>
        /// <returns><see cref="Microsoft.Extensions.Hosting.IHostBuilder"/></returns>
        public static IHostBuilder ConfigurePages(this IHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureServices(static (context, services) =>
            {
                // This is the only page-level view model here built by constructor injection
                // rather than by a factory.
                services.AddTransient<LogsScrollViewerControlVm>();
                // Page view models are transient, so navigating back to a page can get a new view
                // model. Anything that must persist across those instances belongs in the
                // singleton states registered above.
                services.AddTransient<GuidedPageVm>(GuidedVmFactory.CreateGuidedPageVm);
                services.AddTransient<LogsPageVm>(LogVmFactory.CreateLogsPageVm);
                services.AddTransient<HeaderControlVm>(MainLayoutVmFactory.CreateHeaderControlVm);
                services.AddTransient<LeftMenuControlVm>(MainLayoutVmFactory.CreateLeftMenuControlVm);
                services.AddTransient<HomePageVm>(HomePageVmFactory.CreateHomePageVm);
                services.AddTransient<ImportPageVm>(ImportVmFactory.CreateImportPageVm);
                services.AddTransient<SettingsPageVm>(SettingsVmFactory.CreateSettingsPageVm);
                services.AddTransient<InformationPageVm>(InformationVmFactory.CreateInformationPageVm);
                services.AddTransient<CloudPageVm>(CloudVmFactory.CreateCloudPageVm);
                // The migration header and step view models are separate transient registrations.
                // Each step control resolves its own instance from the migration factory.
                services.AddTransient<MigrationHeaderControlVm>(MigrationVmFactory.CreateMigrationHeaderControlVm);
                services.AddTransient<MigrationPageVm>(MigrationVmFactory.CreateMigrationPageVm);
                services.AddTransient<MigrationWelcomeStepControlVm>(MigrationVmFactory.CreateMigrationWelcomeStepControlVm);
                services.AddTransient<MigrationImportStepControlVm>(MigrationVmFactory.CreateMigrationImportStepControlVm);
                services.AddTransient<MigrationImportAdminStepControlVm>(MigrationVmFactory.CreateMigrationImportAdminStepControlVm);
                services.AddTransient<MigrationFinalStepControlVm>(MigrationVmFactory.CreateMigrationFinaltStepControlVm);
                // The tray icon menu view model is a singleton, unlike the page view models, so
                // one instance lives as long as the provider.
                services.AddSingleton<CustomTrayIconContextMenuVm>(TrayIconVmFactory.CreateCustomTrayIconContextMenuVm);
                
                // The context menu is a singleton bound to that singleton view model, following
                // the same pairing as MainWindow and MainWindowVm.
                services.AddSingleton<CustomTrayIconContextMenu>(serviceProvider =>
                    new CustomTrayIconContextMenu()
                    {
                        DataContext = serviceProvider.GetRequiredService<CustomTrayIconContextMenuVm>()
                    });
            });
        }
    }
}
