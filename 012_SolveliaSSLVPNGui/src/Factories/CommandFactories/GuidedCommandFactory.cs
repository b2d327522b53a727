/*
 * Builds the commands for the guided connection setup wizard, with one static method per action,
 * each returning a CreateCommand delegate that closes over the service provider. Nothing is
 * resolved when a factory method runs. Services, navigators and commands are created each time the
 * delegate is invoked, so every command gets fresh navigators and whatever the container returns
 * for GuidedStepsControlState. The "next" factories chain the steps into two tracks: general,
 * remote hosts, certificates, options and summary for SSL VPN, and general, WG remote hosts, WG
 * certificates, WG options and WG summary for WG. The summary steps end in submit commands instead
 * of navigation.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Gui.Commands;
using Solvelia.SSLVPN.Gui.Commands.Guided;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Pages.Guided;
using Solvelia.SSLVPN.Gui.Pages.Guided.CertificatesStep;
using Solvelia.SSLVPN.Gui.Pages.Guided.OptionsStep;
using Solvelia.SSLVPN.Gui.Pages.Guided.RemoteHostsStep;
using Solvelia.SSLVPN.Gui.Pages.Guided.SummaryStep;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;
using System;

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories;

/// <summary>
/// All members are static, so the methods are called on the type and no instance state is involved.
/// </summary>
internal class GuidedCommandFactory
{
    /// <summary>
    /// The returned delegate ignores its exception argument and builds a modal navigator for the
    /// given server collection type. The modal shown therefore depends on the value passed when the
    /// delegate is invoked, not when the factory is called.
    /// </summary>
    public static CreateCommand<ServerCollectionTypes> CreateOpenGuidedServerCollectionCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<ServerCollectionTypes>((serverCollectonTypes, exception) =>
        {
            return new NavigateCommand(NavigatorFactory.CreateGuidedServerCollectionModalNavigator(serviceProvider, serverCollectonTypes));
        });
    }

    /// <summary>
    /// Resolves the logger factory and the shared step state at invocation time, and
    /// GetRequiredService throws InvalidOperationException if either is not registered. The
    /// collection type and the exception argument pass straight through to the add command.
    /// </summary>
    public static CreateCommand<ServerCollectionTypes> CreateAddServerItemCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<ServerCollectionTypes>((serverCollectionTypes, exception) =>
        {
            return new GuidedStepsAddServerItemCommand(
                serviceProvider.GetRequiredService<ILoggerFactory>(),
                serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                serverCollectionTypes,
                exception);
        });
    }

    /// <summary>
    /// Unlike the add command, removal gets no logger factory. It receives the server to remove as
    /// its first argument, followed by the collection type and the exception argument.
    /// </summary>
    public static CreateCommand<RemoteServer, ServerCollectionTypes> CreateRemoveServerItemCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<RemoteServer, ServerCollectionTypes>((remoteHost, serverCollectionType, exception) =>
        {
            return new GuidedStepsRemoveServerItemCommand(
                remoteHost,
                serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                serverCollectionType,
                exception);
        });
    }

    /// <summary>
    /// First transition of the SSL VPN track: the command pairs the general-step view model with a
    /// navigator to the remote hosts step, together with the GuidedStepsControlState that the other
    /// steps also receive.
    /// </summary>
    public static CreateCommand<GeneralStepControlVm> CreateGeneralStepNextCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<GeneralStepControlVm>((generalStepControlVm, exception) =>
        {
            return new GuidedStepsNextCommand<GeneralStepControlVm>(
                serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                generalStepControlVm,
                NavigatorFactory.CreateRemoteHostsStepNavigator(serviceProvider),
                exception);
        });
    }

    /// <summary>
    /// Moves from remote hosts to the SSL VPN certificates step, the second transition of the SSL
    /// VPN track.
    /// </summary>
    public static CreateCommand<RemoteHostsStepControlVm> CreateRemoteHostStepSslVpnNextCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<RemoteHostsStepControlVm>((remoteHostStepControlVm, exception) =>
        {
            return new GuidedStepsNextCommand<RemoteHostsStepControlVm>(
                serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                remoteHostStepControlVm,
                NavigatorFactory.CreateSslVpnCertificatesStepNavigator(serviceProvider),
                exception);
        });
    }

    /// <summary>
    /// WG counterpart of the remote hosts transition, leading from WG remote hosts to the WG
    /// certificates step.
    /// </summary>
    public static CreateCommand<WgRemoteHostsStepControlVm> CreateWgRemoteHostsStepNextCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<WgRemoteHostsStepControlVm>((remoteHostStepControlVm, exception) =>
        {
            return new GuidedStepsNextCommand<WgRemoteHostsStepControlVm>(
                serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                remoteHostStepControlVm,
                NavigatorFactory.CreateWgCertificatesStepNavigator(serviceProvider),
                exception);
        });
    }

    /// <summary>
    /// Takes the same GeneralStepControlVm type as CreateGeneralStepNextCommand, and only the
    /// target differs, here the WG remote hosts navigator. The track is therefore chosen by which
    /// of the two factories the caller binds to the general step.
    /// </summary>
    public static CreateCommand<GeneralStepControlVm> CreateGeneralStepWgNextCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<GeneralStepControlVm>((wgRemoteHostStepControlVm, exception) =>
        {
            return new GuidedStepsNextCommand<GeneralStepControlVm>(
                serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                wgRemoteHostStepControlVm,
                NavigatorFactory.CreateWgRemoteHostsStepNavigator(serviceProvider),
                exception);
        });
    }

    /// <summary>
    /// Last WG navigation step: options lead to the WG summary, where the submit command takes
    /// over.
    /// </summary>
    public static CreateCommand<WgOptionsStepControlVm> CreateWgOptionsStepNextCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<WgOptionsStepControlVm>((wgOptionsStepControlVm, exception) =>
        {
            return new GuidedStepsNextCommand<WgOptionsStepControlVm>(
                serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                wgOptionsStepControlVm,
                NavigatorFactory.CreateWgSummaryStepNavigator(serviceProvider),
                exception);
        });
    }

    /// <summary>
    /// Certificates lead to SSL VPN options, the same order as the WG track, where certificates
    /// also come before options.
    /// </summary>
    public static CreateCommand<SslVpnCertificatesStepControlVm> CreateSslVpnCertificatesStepNextCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<SslVpnCertificatesStepControlVm>((certificatesStepControlVm, exception) =>
        {
            return new GuidedStepsNextCommand<SslVpnCertificatesStepControlVm>(
                serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                certificatesStepControlVm,
                NavigatorFactory.CreateSslVpnOptionsStepNavigator(serviceProvider),
                exception);
        });
    }

    /// <summary>
    /// WG certificates lead to WG options, so a change to the WG order has to be made here and in
    /// the factory that creates the WG options next command.
    /// </summary>
    public static CreateCommand<WgCertificateStepControlVm> CreateWgCertificatesStepNextCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<WgCertificateStepControlVm>((certificatesStepControlVm, exception) =>
        {
            return new GuidedStepsNextCommand<WgCertificateStepControlVm>(
                serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                certificatesStepControlVm,
                NavigatorFactory.CreateWgOptionsStepNavigator(serviceProvider),
                exception);
        });
    }

    /// <summary>
    /// SSL VPN options lead to the SSL VPN summary, the last navigation before submitting.
    /// </summary>
    public static CreateCommand<SslVpnOptionsStepControlVm> CreateSslVpnOptionsStepNextCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<SslVpnOptionsStepControlVm>((sslVpnOptionsStepControlVm, exception) =>
        {
            return new GuidedStepsNextCommand<SslVpnOptionsStepControlVm>(
                serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                sslVpnOptionsStepControlVm,
                NavigatorFactory.CreateSslVpnSummaryStepNavigator(serviceProvider),
                exception);
        });
    }

    /// <summary>
    /// Ends the SSL VPN track without a navigator. The submit command gets a connection context
    /// wrapper built on each invocation, the IImportData service, the shared step state, the
    /// summary view model and the exception argument.
    /// </summary>
    public static CreateCommand<SslVpnSummaryStepControlVm> CreateSslVpnSummarySubmitCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<SslVpnSummaryStepControlVm>((sslVpnSummaryStepControlVm, exception) =>
        {
            return new GuidedStepsSubmitCommand<SslVpnSummaryStepControlVm>(
                ContextWrapperFactories.GuidedCommandContextWrapperFactory.CreateGuidedCommandConnecionContextWrapper(serviceProvider),
                serviceProvider.GetRequiredService<IImportData>(),
                serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                sslVpnSummaryStepControlVm,
                exception);
        });
    }

    /// <summary>
    /// Same construction as the SSL VPN submit factory, differing only in the summary view model
    /// type it is bound to.
    /// </summary>
    public static CreateCommand<WgSummaryStepControlVm> CreateWgSummarySubmitCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<WgSummaryStepControlVm>((wgSummaryStepControlVm, exception) =>
        {
            return new GuidedStepsSubmitCommand<WgSummaryStepControlVm>(
                ContextWrapperFactories.GuidedCommandContextWrapperFactory.CreateGuidedCommandConnecionContextWrapper(serviceProvider),
                serviceProvider.GetRequiredService<IImportData>(),
                serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                wgSummaryStepControlVm,
                exception);
        });
    }

    /// <summary>
    /// Parameterless variant: the delegate takes no arguments and no exception, and navigates to a
    /// fixed page each time it runs.
    /// </summary>
    public static CreateCommand CreateGuidedStepControlVmCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() =>
        {
            return new NavigateCommand(NavigatorFactory.CreateGuidedStepsControlNavigator(serviceProvider));
        });
    }

    /// <summary>
    /// Opens the general step, which is where both tracks begin.
    /// </summary>
    public static CreateCommand CreateGeneralStepNavigateCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() =>
        {
            return new NavigateCommand(NavigatorFactory.CreateGeneralStepNavigator(serviceProvider));
        });
    }

    public static CreateCommand CreateRemoteHostsStepNavigateCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() =>
        {
            return new NavigateCommand(NavigatorFactory.CreateRemoteHostsStepNavigator(serviceProvider));
        });
    }

    /// <summary>
    /// Jumps straight to the SSL VPN certificates step, unlike
    /// CreateRemoteHostStepSslVpnNextCommand, which reaches the same page through a next command.
    /// </summary>
    public static CreateCommand CreateSslVpnCertificatesStepNavigateCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() =>
        {
            return new NavigateCommand(NavigatorFactory.CreateSslVpnCertificatesStepNavigator(serviceProvider));
        });
    }

    public static CreateCommand CreateSslVpnOptionsStepNavigateCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() =>
        {
            return new NavigateCommand(NavigatorFactory.CreateSslVpnOptionsStepNavigator(serviceProvider));
        });
    }

    public static CreateCommand CreateWgOptionsStepNavigateCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() =>
        {
            return new NavigateCommand(NavigatorFactory.CreateWgOptionsStepNavigator(serviceProvider));
        });
    }

    public static CreateCommand CreateWgCertificateStepNavigateCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() =>
        {
            return new NavigateCommand(NavigatorFactory.CreateWgCertificatesStepNavigator(serviceProvider));
        });
    }

    /// <summary>
    /// These direct navigation commands are given no step view model and no
    /// GuidedStepsControlState, so moving between steps this way passes no step data to the state.
    /// </summary>
    public static CreateCommand CreateWgRemoteHostStepNavigateCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() =>
        {
            return new NavigateCommand(NavigatorFactory.CreateWgRemoteHostsStepNavigator(serviceProvider));
        });
    }
}
