/*
 * Extension methods on IHostBuilder register the updater window's services: one shared
 * NavigationState, the page view models, the main window with its view model, and one INavigation
 * that opens the start page. Each navigation wraps a newly built page view model in a MainLayoutVm
 * and stores it in the shared NavigationState, which the window's view model watches. Page view
 * models are wired by hand with the navigations they may trigger: start leads to update or error,
 * update to progress or error, and progress to error. Navigation objects are built at once, but
 * page view models are built only when Navigate runs, so the chain of factories does not recurse
 * while it is being set up.
 */
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Solvelia.AutoUpdater.Core.Services;
using Solvelia.AutoUpdater.GUI.Navigations;
using Solvelia.AutoUpdater.GUI.Pages;
using Solvelia.AutoUpdater.GUI.Pages.Error;
using Solvelia.AutoUpdater.GUI.Pages.Progress;
using Solvelia.AutoUpdater.GUI.Pages.Start;

namespace Solvelia.AutoUpdater.GUI.Extensions
{
  public static class HostExtension
  {
    public static IHostBuilder ConfigureStates(this IHostBuilder hostBuilder)
    {
      hostBuilder.ConfigureServices((context, services) =>
      {
        // Registered once, so every navigation and MainWindowVm share one instance; separate
        // instances would leave the window unaware of page changes.
        services.AddSingleton<NavigationState>();
      });

      return hostBuilder;
    }

    public static IHostBuilder ConfigurePages(this IHostBuilder hostBuilder)
    {
      hostBuilder.ConfigureServices((context, services) =>
      {
        // Transient, so each resolve yields a new instance; ErrorPageVm is resolved this way on
        // every error navigation.
        services.AddTransient<StartPageVm>();
        services.AddTransient<ProgressPageVm>();
        services.AddTransient<ErrorPageVm>();

        services.AddSingleton<MainWindowVm>();
        // Built on first resolve with the singleton MainWindowVm as DataContext, so the window
        // shows whatever view model NavigationState currently holds.
        services.AddSingleton<IMainWindow>((servicesProvider) =>
        {
          var view = new MainWindow()
          {
            DataContext = servicesProvider.GetRequiredService<MainWindowVm>()
          };

          return view;
        });
      });

      return hostBuilder;
    }

    public static IHostBuilder ConfigureNavigators(this IHostBuilder hostBuilder)
    {
      hostBuilder.ConfigureServices((context, services) =>
      {
        // The container's only INavigation; calling Navigate on it shows the start page.
        services.AddSingleton<INavigation>(CreateInitalNavigation);
      });

      return hostBuilder;
    }

    private static INavigation CreateInitalNavigation(IServiceProvider serviceProvider)
    {
      // The lambda defers building StartPageVm until Navigate, so its event subscriptions begin
      // only when the page is shown.
      return new MainLayoutNavigation<StartPageVm>(serviceProvider.GetRequiredService<IUpdateService>(), serviceProvider.GetRequiredService<NavigationState>(),
        () => CreateStartPageVm(serviceProvider));
    }

    private static INavigation CreateErrorNavigation(IServiceProvider serviceProvider)
    {
      return new MainLayoutNavigation<ErrorPageVm>(serviceProvider.GetRequiredService<IUpdateService>(), serviceProvider.GetRequiredService<NavigationState>(),
        () => serviceProvider.GetRequiredService<ErrorPageVm>());
    }

    private static INavigation CreateProgressNavigation(IServiceProvider serviceProvider)
    {
      return new MainLayoutNavigation<ProgressPageVm>(
        serviceProvider.GetRequiredService<IUpdateService>(), serviceProvider.GetRequiredService<NavigationState>(), () => CreateProgressPageVm(serviceProvider));
    }

    private static INavigation CreateUpdateNavigation(IServiceProvider serviceProvider)
    {
      return new MainLayoutNavigation<UpdatePageVm>(
        serviceProvider.GetRequiredService<IUpdateService>(), serviceProvider.GetRequiredService<NavigationState>(), () => CreateUpdatePageVm(serviceProvider));
    }

    private static UpdatePageVm CreateUpdatePageVm(IServiceProvider serviceProvider)
    {
      // Each page view model gets fresh navigation objects, which share IUpdateService and
      // NavigationState from the container.
      return new UpdatePageVm(serviceProvider.GetRequiredService<IUpdateService>(), CreateProgressNavigation(serviceProvider), CreateErrorNavigation(serviceProvider));
    }

    private static ProgressPageVm CreateProgressPageVm(IServiceProvider serviceProvider)
    {
      return new ProgressPageVm(serviceProvider.GetRequiredService<IUpdateService>(), CreateErrorNavigation(serviceProvider));
    }

    private static StartPageVm CreateStartPageVm(IServiceProvider serviceProvider)
    {
      return new StartPageVm(serviceProvider.GetRequiredService<IUpdateService>(), CreateUpdateNavigation(serviceProvider), CreateErrorNavigation(serviceProvider));
    }
  }
}
