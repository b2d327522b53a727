/*
 * Registers the portable variant of the GUI with a generic host through chained IHostBuilder
 * extension methods. Each method queues a ConfigureServices delegate that runs only when the host
 * is built. States, the main window, the tray icon context menu and their view models are
 * singletons. Page, tab, step and modal view models are transient and rebuilt on every resolve.
 * Many registrations hand construction to static view model factories that pull their own
 * dependencies from the provider, so anything those factories request must be registered before
 * the first resolve, or GetRequiredService throws.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Pages.Portable;
using Solvelia.SSLVPN.Gui.Pages.Portable.Steps;
using Solvelia.SSLVPN.Gui.Pages.Cloud;
using Solvelia.SSLVPN.Gui.Pages.Cloud.CloudTabs;
using Solvelia.SSLVPN.Gui.Pages.Guided;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.Pages.Import;
using Solvelia.SSLVPN.Gui.Pages.Information;
using Solvelia.SSLVPN.Gui.Pages.Logging;
using Solvelia.SSLVPN.Gui.Pages.Migration;
using Solvelia.SSLVPN.Gui.Pages.Migration.Steps;
using Solvelia.SSLVPN.Gui.Pages.Settings;
using Solvelia.SSLVPN.Gui.Pages.Settings.SettingsTabs;
using Solvelia.SSLVPN.Gui.Pages.TrayIcon;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories;

public static class PortableHostBuilderFactory
{
    #region Private Methods

    /// <summary>
    /// Passed as a Func&lt;IServiceProvider, T&gt; factory to the singleton registration below, so
    /// it runs once, on the first resolve of PortableMainWindowVm. The store and handler it
    /// requires are looked up at that moment, not when it is registered.
    /// </summary>
    private static PortableMainWindowVm CreatePortableMainWindowVm(IServiceProvider serviceProvider)
    {
        return new PortableMainWindowVm(serviceProvider.GetRequiredService<IPortableStore>(),
                                        serviceProvider.GetRequiredService<Solvelia.SSLVPN.Core.Portable.Handler.IPortableAppFunctionsHandler>(),
                                        NavigatorFactory.CreatePortableFirstStartLayoutNavigator<FirstStartPageVm>(serviceProvider),
                                        NavigatorFactory.CreateOpenPasswordModalNavigator<NavigatorState>(serviceProvider),
                                        MainWindowContextWrapperFactory.CreateBaseMainWindowContextWrapper(serviceProvider));
    }

    #endregion Private Methods

    #region Public Methods

    /// <summary>
    /// Returns the same builder so the Configure calls can be chained. Their relative order matters
    /// only where a service type is registered more than once, since nothing is resolved until the
    /// host is built.
    /// </summary>
    public static IHostBuilder ConfigurePortableStates(this IHostBuilder hostBuilder)
    {
        return hostBuilder.ConfigureServices((context, services) =>
        {
            // One PortableFirstStartPageState instance lives as long as the container, and every
            // service that resolves it gets that same instance.
            services.AddSingleton<PortableFirstStartPageState>();
        });
    }

    public static IHostBuilder ConfigurePortableServices(this IHostBuilder hostBuilder)
    {
        return hostBuilder.ConfigureServices((context, services) =>
        {
            // Each transient resolve calls the factory again and yields a fresh view model, so two
            // resolves never share instance state.
            services.AddTransient(PortableVmFactory.CreateCreatePasswordControlVm);
            services.AddTransient(PortableVmFactory.CreateFirstStartControlVm);
            services.AddTransient(PortableVmFactory.CreateFirstStartPageVm);
            services.AddTransient(ModalVmFactory.CreateAppPasswordModalVm);
        });
    }

    public static IHostBuilder ConfigurePortableMainWindow(this IHostBuilder hostBuilder)
    {
        return hostBuilder.ConfigureServices((context, services) =>
        {
            // Register View Models => PortableMainWindowVm
            services.AddSingleton(CreatePortableMainWindowVm);

            // Register Views => MainWindow
            services.AddSingleton<MainWindow>((IServiceProvider servicesProvider) =>
            {
                // Resolving the view model inside the factory defers its construction until
                // MainWindow is first resolved. Because both are singletons, the window and
                // PortableMainWindowVm stay paired one to one.
                return new MainWindow
                {
                    DataContext = servicesProvider.GetRequiredService<PortableMainWindowVm>()
                };
            });
        });
    }

    public static IHostBuilder ConfigurePortableSettingsTabs(this IHostBuilder hostBuilder)
    {
        return hostBuilder.ConfigureServices((context, services) =>
        {
            services.AddTransient(SettingsVmFactory.CreatePortableGeneralTabControlVm);
            // Registered by type, so the container builds it by constructor injection instead of a
            // factory method, and every constructor parameter must be resolvable.
            services.AddTransient<ConnectionsTabControlVm>();
            services.AddTransient(SettingsVmFactory.CreatePortableAppearanceTabControlVm);
            services.AddTransient<AdministrationTabControlVm>();
        });
    }

    public static IHostBuilder ConfigurePortablePages(this IHostBuilder hostBuilder)
    {
        return hostBuilder.ConfigureServices((context, services) =>
        {
            services.AddTransient<LogsScrollViewerControlVm>();
            services.AddTransient(GuidedVmFactory.CreateGuidedPageVm);
            services.AddTransient(LogVmFactory.CreatePortableLogsPageVm);
            services.AddTransient(MainLayoutVmFactory.CreateHeaderControlVm);
            services.AddTransient(MainLayoutVmFactory.CreateLeftMenuControlVm);
            services.AddTransient(HomePageVmFactory.CreateHomePageVm);
            services.AddTransient(ImportVmFactory.CreateImportPageVm);
            services.AddTransient(SettingsVmFactory.CreatePortableSettingsPageVm);
            services.AddTransient(InformationVmFactory.CreateInformationPageVm);
            services.AddTransient(CloudVmFactory.CreateCloudPageVm);
            services.AddTransient(MigrationVmFactory.CreatePortableMigrationHeaderControlVm);
            services.AddTransient(MigrationVmFactory.CreateMigrationPageVm);
            services.AddTransient(MigrationVmFactory.CreateMigrationWelcomeStepControlVm);
            services.AddTransient(MigrationVmFactory.CreateMigrationImportStepControlVm);
            services.AddTransient(MigrationVmFactory.CreateMigrationFinaltStepControlVm);
            // Unlike the page view models above, this is a singleton, so the tray menu keeps one
            // view model for the application's lifetime and the singleton view below binds to that
            // same instance.
            services.AddSingleton(TrayIconVmFactory.CreateCustomTrayIconContextMenuVm);
            // Register Views => CustomTrayIconContextMenu
            services.AddSingleton<CustomTrayIconContextMenu>((IServiceProvider serviceProvider) =>
            {
                return new CustomTrayIconContextMenu()
                {
                    DataContext = serviceProvider.GetRequiredService<CustomTrayIconContextMenuVm>()
                };
            });
        });
    }

    #endregion Public Methods
}
