/*
 * Builds each view model of the guided setup flow. It resolves states and stores from the service
 * provider and combines them with commands, navigators and context wrappers made by sibling
 * factories. The steps come in two parallel sets, SslVpn and Wg, covering remote hosts,
 * certificates, options and summary. Each step gets a next or submit command, and from
 * certificates onward also a navigate command named for the step before it in the same set.
 * GetRequiredService throws when a type is not registered, so every state and store resolved here
 * must be registered before any of these methods runs.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;
using Solvelia.SSLVPN.Gui.Pages.Guided;
using Solvelia.SSLVPN.Gui.Pages.Guided.CertificatesStep;
using Solvelia.SSLVPN.Gui.Pages.Guided.OptionsStep;
using Solvelia.SSLVPN.Gui.Pages.Guided.RemoteHostsStep;
using Solvelia.SSLVPN.Gui.Pages.Guided.SummaryStep;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories;

internal static class GuidedVmFactory
{
    public static GuidedPageVm CreateGuidedPageVm(IServiceProvider serviceProvider)
    {
        // The page resolves the same IConnectionStore type as the SslVpn summary step. Its error
        // modal navigator is typed with HomePageVm and GuidedPageState, not with GuidedPageVm.
        return new GuidedPageVm(
            serviceProvider.GetRequiredService<GuidedPageState>(),
            serviceProvider.GetRequiredService<IConnectionStore>(),
            NavigatorFactory.CreateWelcomeStepNavigator(serviceProvider),
            NavigatorFactory.CreateOpenErrorModalNavigator<Pages.Home.HomePageVm, GuidedPageState>(serviceProvider));
    }

    public static GuidedStepsHeaderControlVm CreateGuidedStepsHeaderControlVm(IServiceProvider serviceProvider)
    {
        return new GuidedStepsHeaderControlVm(
            serviceProvider.GetRequiredService<GuidedStepsControlState>());
    }
    
    public static WelcomeStepControlVm CreateWelcomeStepControlVm(IServiceProvider serviceProvider)
    {
        return new WelcomeStepControlVm(
            GuidedCommandFactory.CreateGuidedStepControlVmCommand(serviceProvider));
    }

    public static GuidedStepsControlVm CreateGuidedStepsControlVm(IServiceProvider serviceProvider)
    {
        // The header and the steps control both resolve GuidedStepsControlState from the same
        // provider, so they see one instance whenever that state is registered with a shared
        // lifetime.
        return new GuidedStepsControlVm(serviceProvider.GetRequiredService<GuidedStepsControlState>(),
            CreateGuidedStepsHeaderControlVm(serviceProvider), NavigatorFactory.CreateGeneralStepNavigator(serviceProvider));
    }

    public static GeneralStepControlVm CreateGeneralStepControlVm(IServiceProvider serviceProvider)
    {
        // Gets two separate next commands, one general and one Wg; this factory does not branch,
        // and the view model decides which of them runs.
        return new GeneralStepControlVm(
            GuidedContextWrapperFactory.CreateGuidedStateContextWrapper(serviceProvider),
            serviceProvider.GetRequiredService<ApplicationStore>(),
            GuidedCommandFactory.CreateGeneralStepNextCommand(serviceProvider),
            GuidedCommandFactory.CreateGeneralStepWgNextCommand(serviceProvider));
    }

    // RemoteHost Steps
    public static RemoteHostsStepControlVm CreateRemoteHostsStepControlVm(IServiceProvider serviceProvider)
    {
        // Each call builds a fresh state context wrapper; the remote-hosts wrapper goes only to
        // the two remote-hosts steps.
        return new RemoteHostsStepControlVm(
            GuidedContextWrapperFactory.CreateGuidedStateContextWrapper(serviceProvider),
            GuidedContextWrapperFactory.CreateGuidedRemoteHostsContextWrapper(serviceProvider),
            GuidedCommandFactory.CreateRemoteHostStepSslVpnNextCommand(serviceProvider));
    }

    public static WgRemoteHostsStepControlVm CreateWgRemoteHostsStepControlVm(IServiceProvider serviceProvider)
    {
        // Unlike the SslVpn variant, this step also gets the command that opens the guided server
        // collection, which the Wg options step receives as well.
        return new WgRemoteHostsStepControlVm(
            GuidedContextWrapperFactory.CreateGuidedStateContextWrapper(serviceProvider),
            GuidedContextWrapperFactory.CreateGuidedRemoteHostsContextWrapper(serviceProvider),
            GuidedCommandFactory.CreateOpenGuidedServerCollectionCommand(serviceProvider),
            GuidedCommandFactory.CreateWgRemoteHostsStepNextCommand(serviceProvider));
    }

    // Certificates Steps
    public static SslVpnCertificatesStepControlVm CreateSslVpnCertificatesStepControlVm(IServiceProvider serviceProvider)
    {
        // The file dialog command is the only dependency here built without the service provider.
        return new SslVpnCertificatesStepControlVm(
            GuidedContextWrapperFactory.CreateGuidedStateContextWrapper(serviceProvider),
            FileCommandFactory.CreateOpenFileDialogCommand(),
            GuidedCommandFactory.CreateSslVpnCertificatesStepNextCommand(serviceProvider),
            GuidedCommandFactory.CreateRemoteHostsStepNavigateCommand(serviceProvider));
    }

    public static WgCertificateStepControlVm CreateWgCertificatesStepControlVm(IServiceProvider serviceProvider)
    {
        return new WgCertificateStepControlVm(
            GuidedContextWrapperFactory.CreateGuidedStateContextWrapper(serviceProvider),
            GuidedCommandFactory.CreateWgCertificatesStepNextCommand(serviceProvider),
            GuidedCommandFactory.CreateWgRemoteHostStepNavigateCommand(serviceProvider));
    }

    // Options Steps
    public static SslVpnOptionsStepControlVm CreateSslVpnOptionsStepControlVm(IServiceProvider serviceProvider)
    {
        // The encryption and hash lists come from CollectionFactory without the provider, so they
        // do not depend on registered services.
        return new SslVpnOptionsStepControlVm(
            GuidedContextWrapperFactory.CreateGuidedStateContextWrapper(serviceProvider),
            CollectionFactory.CreateEncryptionList(),
            CollectionFactory.CreateHashList(),
            GuidedCommandFactory.CreateSslVpnOptionsStepNextCommand(serviceProvider),
            GuidedCommandFactory.CreateSslVpnCertificatesStepNavigateCommand(serviceProvider));
    }

    public static WgOptionsStepControlVm CreateWgOptionsStepControlVm(IServiceProvider serviceProvider)
    {
        // The lambda captures serviceProvider and builds one server address item view model per
        // call, from the remote server and collection type the view model passes, so items are
        // made on demand and not here.
        return new WgOptionsStepControlVm(GuidedContextWrapperFactory.CreateGuidedStateContextWrapper(serviceProvider),
            (remoteServer, collectionType) =>
            {
                return ModalControlVmFactory.CreateGuidedServerAddressItemControlVm(serviceProvider, remoteServer, collectionType);
            },
            GuidedCommandFactory.CreateOpenGuidedServerCollectionCommand(serviceProvider), GuidedCommandFactory.CreateWgOptionsStepNextCommand(serviceProvider),
            GuidedCommandFactory.CreateWgCertificateStepNavigateCommand(serviceProvider));
    }

    // Summary Steps
    public static SslVpnSummaryStepControlVm CreateSslVpnSummaryStepControlVm(IServiceProvider serviceProvider)
    {
        // The SslVpn summary also gets the connection store and a property collection wrapper
        // built without the provider; the Wg summary receives neither.
        return new SslVpnSummaryStepControlVm(
            GuidedContextWrapperFactory.CreateGuidedStateContextWrapper(serviceProvider),
            serviceProvider.GetRequiredService<IConnectionStore>(),
            GuidedContextWrapperFactory.CreateGuidedPropertyCollectionContextWrapper(),
            GuidedCommandFactory.CreateSslVpnSummarySubmitCommand(serviceProvider),
            GuidedCommandFactory.CreateSslVpnOptionsStepNavigateCommand(serviceProvider));
    }

    public static WgSummaryStepControlVm CreateWgSummaryStepControlVm(IServiceProvider serviceProvider)
    {
        return new WgSummaryStepControlVm(
            GuidedContextWrapperFactory.CreateGuidedStateContextWrapper(serviceProvider),
            GuidedCommandFactory.CreateWgSummarySubmitCommand(serviceProvider),
            GuidedCommandFactory.CreateWgOptionsStepNavigateCommand(serviceProvider));
    }
}
