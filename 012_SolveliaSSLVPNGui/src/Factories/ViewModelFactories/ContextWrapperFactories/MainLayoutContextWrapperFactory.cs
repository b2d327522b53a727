/*
 * Builds the main layout's navigation wrapper, which holds one navigator for each page: home,
 * import, logs, guided, settings, information and cloud. Every navigator comes from the same
 * generic NavigatorFactory method and differs only in the page view model type argument.
 */
using Microsoft.Extensions.DependencyInjection;

using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MainLayoutContextWrappers;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.Pages.Import;
using Solvelia.SSLVPN.Gui.Pages.Logging;
using Solvelia.SSLVPN.Gui.Pages.Guided;
using Solvelia.SSLVPN.Gui.Pages.Settings;
using Solvelia.SSLVPN.Gui.Pages.Information;
using Solvelia.SSLVPN.Gui.Pages.Cloud;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;

static class MainLayoutContextWrapperFactory
{
    public static MainLayoutNavigationContextWrapper CreateMainLayoutNavigationContextWrapper(IServiceProvider serviceProvider)
    {
        // Arguments are passed by position, so their order must match the wrapper's constructor
        // parameters. A new page needs a navigator in the matching slot.
        return new MainLayoutNavigationContextWrapper(
            NavigatorFactory.CreateMainLayoutNavigator<HomePageVm>(serviceProvider),
            NavigatorFactory.CreateMainLayoutNavigator<ImportPageVm>(serviceProvider),
            NavigatorFactory.CreateMainLayoutNavigator<LogsPageVm>(serviceProvider),
            NavigatorFactory.CreateMainLayoutNavigator<GuidedPageVm>(serviceProvider),
            NavigatorFactory.CreateMainLayoutNavigator<SettingsPageVm>(serviceProvider),
            NavigatorFactory.CreateMainLayoutNavigator<InformationPageVm>(serviceProvider),
            NavigatorFactory.CreateMainLayoutNavigator<CloudPageVm>(serviceProvider)
        );
    }
}
