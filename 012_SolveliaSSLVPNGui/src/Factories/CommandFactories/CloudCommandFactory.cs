/*
 * Builds the cloud page view model and the commands it uses, resolving each service from the given
 * IServiceProvider. Apart from the page view model, every method returns a CreateCommand delegate
 * rather than a command. Services are therefore resolved, and a fresh command and navigator built,
 * each time the delegate is invoked, not when the factory method runs. The tab commands differ
 * only in the tab view model type given to the tab navigator, and all of them are tied to
 * CloudPageState.
 */
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Gui.Commands;
using Solvelia.SSLVPN.Gui.Commands.Home;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.Cloud;
using Solvelia.SSLVPN.Gui.Pages.Cloud.CloudTabs;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories
{
    internal static class CloudCommandFactory
    {
        public static CloudPageVm CreateCloudPageVm(IServiceProvider serviceProvider)
        {
            // Unlike the other methods, this resolves its services at once, and GetRequiredService
            // throws if IAppFunctionsHandler or CloudPageState is not registered. The initial tab
            // navigator targets GenenralTabControlVm, the same tab that the
            // connection-informations command below opens.
            return new CloudPageVm(
                serviceProvider.GetRequiredService<IAppFunctionsHandler>(),
                serviceProvider.GetRequiredService<CloudPageState>(),
                CloudVmFactory.CreateCloudTabControlVm(serviceProvider),
                NavigatorFactory.CreateTabNavigator<GenenralTabControlVm, CloudPageState>(serviceProvider),
                NavigatorFactory.CreateOpenErrorModalNavigator<CloudPageVm, CloudPageState>(serviceProvider)
                );
        }

        public static CreateCommand CreateOpenEnrollmentModalCommand(IServiceProvider serviceProvider)
        {
            return new(() =>
            {
                // The inner lambda is the factory for the modal's view model and is called by the
                // navigator. ApplicationStore and the apply and close command delegates are
                // therefore obtained only when the modal is actually opened.
                return new NavigateCommand(new OpenModalNavigator<EnrollmentDialogModalVm, CloudPageState>(
                    serviceProvider.GetRequiredService<CloudPageState>(),
                    () => new(
                        serviceProvider.GetRequiredService<ApplicationStore>(),
                        CreateApplyEnrollmentCommand(serviceProvider),
                        ModalCommandFactory.CreateCloseModalCommand<CloudPageState>(serviceProvider))));
            });
        }

        public static CreateCommand CreateCloudConnectionInformationsTabNavigateCommand(IServiceProvider serviceProvider)
        {
            return new(() =>
            {
                return new NavigateCommand(
                    NavigatorFactory.CreateTabNavigator<GenenralTabControlVm, CloudPageState>(serviceProvider)
                    );
            });
        }

        public static CreateCommand CreateCloudEnrollmentInformationsTabNavigateCommand(IServiceProvider serviceProvider)
        {
            return new(() =>
            {
                return new NavigateCommand(
                    NavigatorFactory.CreateTabNavigator<EnrollmentTabControlVm, CloudPageState>(serviceProvider)
                    );
            });
        }

        public static CreateCommand CreateASCTabControlVmNavigateCommand(IServiceProvider serviceProvider)
        {
            return new(() =>
            {
                return new NavigateCommand(
                    NavigatorFactory.CreateTabNavigator<ASCTabControlVm, CloudPageState>(serviceProvider)
                    );
            });
        }

        public static CreateCommand<EnrollmentDialogModalVm> CreateApplyEnrollmentCommand(IServiceProvider serviceProvider)
        {
            // The modal instance and the exception argument come from whoever invokes the delegate
            // and are passed through unchanged. The handler and CloudPageState are resolved again
            // on every call.
            return new((enrollmentModal, exception) =>
                new ApplyEnrollmentCommand(serviceProvider.GetRequiredService<IAppFunctionsHandler>(),
                    serviceProvider.GetRequiredService<CloudPageState>(),
                    enrollmentModal,
                    exception)
                );
        }
    }
}
