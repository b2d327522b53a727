using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Pages.Cloud;
using Solvelia.SSLVPN.Gui.Pages.Cloud.CloudTabs;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories;

/// <summary>
/// Factory class providing methods to create various ViewModels for the cloud page.
/// This allows dependency injection of services and states into the ViewModels.
/// </summary>
internal static class CloudVmFactory
{
    #region Public Methods

    /// <summary>
    /// Creates a new instance of the CloudPageVm ViewModel.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns>A new instance of the CloudPageVm ViewModel.</returns>
    public static CloudPageVm CreateCloudPageVm(IServiceProvider serviceProvider)
    {
        // The page gets its own tab control view model, built directly here rather than resolved
        // from the container.
        return new CloudPageVm(serviceProvider.GetRequiredService<IAppFunctionsHandler>(),
                               serviceProvider.GetRequiredService<CloudPageState>(),
                               CreateCloudTabControlVm(serviceProvider),
                               NavigatorFactory.CreateTabNavigator<GenenralTabControlVm, CloudPageState>(serviceProvider),
                               NavigatorFactory.CreateOpenErrorModalNavigator<CloudPageVm, CloudPageState>(serviceProvider));
    }

    /// <summary>
    /// Creates a new instance of the GenenralTabControlVm ViewModel.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns>A new instance of the GenenralTabControlVm ViewModel.</returns>
    public static GenenralTabControlVm CreateConnectionInformationsTabControlVm(IServiceProvider serviceProvider)
    {
        // The method name says connection information, but it returns the general tab view model,
        // whose type name is spelled as it stands.
        return new GenenralTabControlVm(serviceProvider.GetRequiredService<ApplicationStore>(),
                                               serviceProvider.GetRequiredService<IConnectionStore>());
    }

    /// <summary>
    /// Creates a new instance of the EnrollmentTabControlVm ViewModel.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns>A new instance of the EnrollmentTabControlVm ViewModel.</returns>
    public static EnrollmentTabControlVm CreateEnrollmentInformationsControlVm(IServiceProvider serviceProvider)
    {
        // The open-enrollment-modal command is created here for this tab, not shared with other
        // tabs.
        return new EnrollmentTabControlVm(serviceProvider.GetRequiredService<ApplicationStore>(),
                                          CloudCommandFactory.CreateOpenEnrollmentModalCommand(serviceProvider));
    }

    /// <summary>
    /// Creates a new instance of the ASCTabControlVm ViewModel.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns>A new instance of the ASCTabControlVm ViewModel.</returns>
    public static ASCTabControlVm CreateASCTabControlVm(IServiceProvider serviceProvider)
    {
        // Needs only the connection store; it has no commands of its own.
        return new ASCTabControlVm(serviceProvider.GetRequiredService<IConnectionStore>());
    }

    /// <summary>
    /// Creates a new instance of the CloudTabControlVm ViewModel.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns>A new instance of the CloudTabControlVm ViewModel.</returns>
    public static CloudTabControlVm CreateCloudTabControlVm(IServiceProvider serviceProvider)
        {
        // Takes three navigate commands in a fixed order: connection information, enrollment, then
        // ASC. The constructor is positional, so the order must match its parameters.
        return new CloudTabControlVm(serviceProvider.GetRequiredService<CloudPageState>(),
                                  serviceProvider.GetRequiredService<IConnectionStore>(),
                                  CloudCommandFactory.CreateCloudConnectionInformationsTabNavigateCommand(serviceProvider),
                                  CloudCommandFactory.CreateCloudEnrollmentInformationsTabNavigateCommand(serviceProvider),
                                  CloudCommandFactory.CreateASCTabControlVmNavigateCommand(serviceProvider));

    }
    #endregion Public Methods
}
