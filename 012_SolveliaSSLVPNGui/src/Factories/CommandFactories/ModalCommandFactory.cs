/*
 * Supplies delegates and one view model for modal dialogs. Close commands use a close-modal
 * navigator for a chosen state type. The close-and-navigate variants pair that navigator with a
 * main-layout or migration-step navigator in a CompositeNavigator. The OTP and PIN delegates take
 * the modal's view model and an exception and build commands that work through the connection
 * handler and the home page state. The PIN create and delete commands also get the connection
 * store. The migration error modal combines these pieces, building both of its commands for the
 * same state type it resolves.
 */
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Commands;
using Solvelia.SSLVPN.Gui.Commands.OTP;
using Solvelia.SSLVPN.Gui.Commands.Pin;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Pages.Modals;
using Solvelia.SSLVPN.Gui.Pages.OTP;
using Solvelia.SSLVPN.Gui.Pages.Pin;
using Solvelia.SSLVPN.Gui.States;
using System;

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories;

internal static class ModalCommandFactory
{
    public static CreateCommand CreateCloseModalCommand<TStateBase>(IServiceProvider serviceProvider)
                where TStateBase : StateBase
    {
        return new CreateCommand(() => new NavigateCommand(
            NavigatorFactory.CreateCloseModalNavigator<TStateBase>(serviceProvider)));
    }

    /// <summary>
    /// The composite receives the close-modal navigator for TStateBase first and the main-layout
    /// navigator for TViewModel second.
    /// </summary>
    public static CreateCommand CreateCloseAndNavigateCommand<TViewModel, TStateBase>(IServiceProvider serviceProvider)
        where TViewModel : VmBase
        where TStateBase : StateBase
    {
        return new CreateCommand(() => new NavigateCommand(
            new CompositeNavigator(NavigatorFactory.CreateCloseModalNavigator<TStateBase>(serviceProvider),
            NavigatorFactory.CreateMainLayoutNavigator<TViewModel>(serviceProvider))));
    }

    /// <summary>
    /// The lambda parameter has the same name as its type. Inside the lambda that name refers to
    /// the parameter, and the parameter is what gets passed on as the command's view model.
    /// </summary>
    public static CreateCommand<OTPModalControlVm> CreateOTPSubmitCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<OTPModalControlVm>((OTPModalControlVm, exception)
            => new OTPSubmitCommand(
                serviceProvider.GetRequiredService<IConnectionHandler>(),
                serviceProvider.GetRequiredService<HomePageState>(),
                OTPModalControlVm,
                exception));
    }

    /// <summary>
    /// Close uses exactly the same dependencies as submit; only the command type differs.
    /// </summary>
    public static CreateCommand<OTPModalControlVm> CreateOTPCloseCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<OTPModalControlVm>((OTPModalControlVm, exception)
            => new OTPCloseCommand(
                serviceProvider.GetRequiredService<IConnectionHandler>(),
                serviceProvider.GetRequiredService<HomePageState>(),
                OTPModalControlVm,
                exception));
    }

    public static CreateCommand<PinModalControlVm> CreatePinSubmitCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<PinModalControlVm>((pinModalControlVm, exception)
            => new PinSubmitCommand(
                serviceProvider.GetRequiredService<IConnectionHandler>(),
                serviceProvider.GetRequiredService<HomePageState>(),
                pinModalControlVm,
                exception));
    }

    public static CreateCommand<PinModalControlVm> CreatePinCreateCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<PinModalControlVm>((pinModalControlVm, exception)
            => new PinCreateCommand(
                serviceProvider.GetRequiredService<IConnectionHandler>(),
                serviceProvider.GetRequiredService<IConnectionStore>(),
                serviceProvider.GetRequiredService<HomePageState>(),
                pinModalControlVm,
                exception));
    }

    /// <summary>
    /// Delete takes the connection store before the connection handler, the reverse of the create
    /// command's order. Each argument list must match its own constructor.
    /// </summary>
    public static CreateCommand<PinModalControlVm> CreatePinDeleteCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<PinModalControlVm>((pinModalControlVm, exception)
            => new PinDeleteCommand(
                serviceProvider.GetRequiredService<IConnectionStore>(),
                serviceProvider.GetRequiredService<IConnectionHandler>(),
                serviceProvider.GetRequiredService<HomePageState>(),
                pinModalControlVm,
                exception));
    }

    /// <summary>
    /// Gets the TStateBase instance from the provider and hands the modal two delegates, not
    /// commands. The first closes the modal and then moves the migration wizard to TViewModel; the
    /// second only closes the modal. Commands are created only when the modal invokes these
    /// delegates.
    /// </summary>
    public static ErrorMessageModalVm CreateMigrationErrorMessageModalVm<TViewModel, TStateBase>(IServiceProvider serviceProvider)
            where TViewModel : VmBase
            where TStateBase : StateBase
    {
        return new ErrorMessageModalVm(
                     serviceProvider.GetRequiredService<TStateBase>(),
                     CreateCloseAndNavigateMigrationCommand<TViewModel, TStateBase>(serviceProvider),
                     CreateCloseModalCommand<TStateBase>(serviceProvider));
    }

    /// <summary>
    /// Same shape as CreateCloseAndNavigateCommand, except that the second navigator moves the
    /// migration steps to TViewModel instead of changing the main layout.
    /// </summary>
    public static CreateCommand CreateCloseAndNavigateMigrationCommand<TViewModel, TStateBase>(IServiceProvider serviceProvider)
        where TViewModel : VmBase
        where TStateBase : StateBase
    {
        return new CreateCommand(() => new NavigateCommand(
            new CompositeNavigator(NavigatorFactory.CreateCloseModalNavigator<TStateBase>(serviceProvider),
            NavigatorFactory.CreateMigrationStepNavigator<TViewModel>(serviceProvider))));
    }
}
