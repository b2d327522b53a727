/*
 * Builds the information page and its tabs. The page gets its state, commands that switch between
 * the information and licenses tabs, and a tab navigator. The licenses tab gets a
 * package-to-license map and a lambda that turns each entry into a license item; items and the
 * license view carry navigate commands between each other.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.Pages.Information;
using Solvelia.SSLVPN.Gui.Pages.Information.Tabs;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories;

internal static class InformationVmFactory
{
    public static InformationPageVm CreateInformationPageVm(IServiceProvider serviceProvider)
    {
        return new InformationPageVm(
            serviceProvider.GetRequiredService<InformationPageState>(),
            InformationCommandFactory.CreateNavigateInformationTabCommand(serviceProvider),
            InformationCommandFactory.CreateNavigateLicensesTabCommand(serviceProvider),
            NavigatorFactory.CreateTabNavigator<InformationTabControlVm, InformationPageState>(serviceProvider)
        );
    }

    public static InformationTabControlVm CreateInformationsTabControlVm(IServiceProvider serviceProvider)
    {
        return new InformationTabControlVm(
            InformationCommandFactory.CreateEulaNavigateCommand<InformationPageState>(serviceProvider),
            InformationCommandFactory.CreateOpenPrivacyPolicyCommand(serviceProvider));
    }

    public static LicenseItemControlVm CreateLicenseItemControlVm(IServiceProvider serviceProvider,
        KeyValuePair<PackageTypes, LicenseTypes> keyPair)
    {
        // Each item gets its own navigate command built from the provider, paired with the single
        // package and license entry it shows.
        return new LicenseItemControlVm(keyPair, 
            InformationCommandFactory.CreateNavigateLicenseViewControlVm(serviceProvider)
        );
    }

    public static LicensesTabControlVm CreateLicensesTabControlVm(IServiceProvider serviceProvider)
    {
        // The lambda captures the provider and is called once per KeyValuePair the tab takes from
        // the map, which CollectionFactory builds without the provider.
        return new LicensesTabControlVm(CollectionFactory.CreatePackageLicenseMap(),
            (keyPair) => { return CreateLicenseItemControlVm(serviceProvider, keyPair); }
        );
    }

    public static LicenseViewControlVm CreateLicenseViewControlVm(IServiceProvider serviceProvider,
        LicenseTypes licenseTypes)
    {
        // The view holds only the license type and the same licenses-tab command the page uses for
        // its tab switch.
        return new LicenseViewControlVm(licenseTypes, InformationCommandFactory.CreateNavigateLicensesTabCommand(serviceProvider)
        );
    }
}
