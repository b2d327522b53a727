/*
 * Supplies delegates that build commands for the information page: navigation to the information
 * and licenses tabs, opening the end-user agreement modal, opening the privacy policy, and viewing
 * a given license type. Each delegate builds its navigators or fetches its store from the service
 * provider only when it is invoked, so every call yields a command with freshly obtained
 * dependencies.
 */
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Gui.Commands;
using Solvelia.SSLVPN.Gui.Commands.Information;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Pages.Information.Tabs;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;
using System;

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories;

internal static class InformationCommandFactory
{
    public static CreateCommand CreateNavigateInformationTabCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() => new NavigateCommand(
            NavigatorFactory.CreateTabNavigator<InformationTabControlVm, InformationPageState>(serviceProvider)));
    }

    public static CreateCommand CreateNavigateLicensesTabCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() => new NavigateCommand(
            NavigatorFactory.CreateTabNavigator<LicensesTabControlVm, InformationPageState>(serviceProvider)));
    }

    /// <summary>
    /// The license type and exception handed to the delegate go straight to the command, together
    /// with a new license view navigator.
    /// </summary>
    public static CreateCommand<LicenseTypes> CreateNavigateLicenseViewControlVm(IServiceProvider serviceProvider)
    {
        return new CreateCommand<LicenseTypes>((licenseTypes, exception) =>
                new ViewLicenseCommand(licenseTypes,
                NavigatorFactory.CreateLicenseViewControlVmNavigator(serviceProvider),
                exception));
    }

    /// <summary>
    /// The tab navigator is fixed to InformationPageState, while the modal navigator uses
    /// TStateBase, which must derive from it. The command receives the tab navigator first and the
    /// modal navigator second, so swapping the arguments would change which one it treats as which.
    /// </summary>
    public static CreateCommand CreateEulaNavigateCommand<TStateBase>(IServiceProvider serviceProvider)
        where TStateBase : InformationPageState
    {
        return new CreateCommand(() => new EulaModalOpenNavigateCommand(
            NavigatorFactory.CreateTabNavigator<InformationTabControlVm, InformationPageState>(serviceProvider),
            NavigatorFactory.CreateEulaModalNavigator<TStateBase>(serviceProvider)));
    }

    public static CreateCommand CreateOpenPrivacyPolicyCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() => new OpenPrivacyPolicyCommand(serviceProvider.GetRequiredService<ApplicationStore>()));
    }
}
