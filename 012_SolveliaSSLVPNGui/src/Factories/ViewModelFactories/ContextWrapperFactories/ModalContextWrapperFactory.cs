using Microsoft.Extensions.DependencyInjection;

using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.ModalContextWrappers;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Pages.Home;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;

/// <summary>
/// Factory class for creating context wrappers for modal dialogs.
/// </summary>
static class ModalContextWrapperFactory
{
    /// <summary>
    /// Creates a <see cref="MultiModalContextWrapper"/> instance.
    /// </summary>
    /// <typeparam name="TStateBase">The type of the state base.</typeparam>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns>A <see cref="MultiModalContextWrapper"/> instance.</returns>
    public static MultiModalContextWrapper CreateMultiModalContextWrapper<TStateBase>(IServiceProvider serviceProvider)
        where TStateBase : HomePageState
    {
        // TStateBase must derive from HomePageState. The state and close command use TStateBase,
        // but the error navigator is fixed to HomePageState, so a derived state shows its errors
        // through the home page path.
        return new MultiModalContextWrapper(
            serviceProvider.GetRequiredService<TStateBase>(),
            NavigatorFactory.CreateOpenErrorModalNavigator<HomePageVm, HomePageState>(serviceProvider),
            serviceProvider.GetRequiredService<IConnectionStore>(),
            ModalCommandFactory.CreateCloseModalCommand<TStateBase>(serviceProvider)
        );
    }
    
    /// <summary>
    /// Creates a <see cref="HomePageModalStateContextWrapper"/> instance.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns>A <see cref="HomePageModalStateContextWrapper"/> instance.</returns>
    public static HomePageModalStateContextWrapper CreateHomePageModalStateContextWrapper(IServiceProvider serviceProvider)
    {
        // The state is resolved from the container; the error navigator is created on each call.
        return new HomePageModalStateContextWrapper(
            serviceProvider.GetRequiredService<HomePageState>(),
            NavigatorFactory.CreateOpenErrorModalNavigator<HomePageVm, HomePageState>(serviceProvider)
        );
    }

    /// <summary>
    /// Creates a <see cref="ExcludeSsidModalCommandContextWrapper"/> instance.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <param name="connectionObject">The connection object.</param>
    /// <returns>An <see cref="ExcludeSsidModalCommandContextWrapper"/> instance.</returns>
    public static ExcludeSsidModalCommandContextWrapper CreateExcludeSsidModalCommandContextWrapper(IServiceProvider serviceProvider, ConnectionObject connectionObject)
    {
        // The add and remove SSID commands take no dependencies. Only the apply command is bound
        // to the given connection object, so the caller must pass the connection whose exclusions
        // are being edited.
        return new ExcludeSsidModalCommandContextWrapper(
            ModalCommandFactory.CreateCloseModalCommand<HomePageState>(serviceProvider),
            HomePageCommandFactory.CreateAddSSIDCommand(),
            HomePageCommandFactory.CreateApplyExcludedSSIDsCommand(serviceProvider, connectionObject),
            HomePageCommandFactory.CreateRemoveSSIDCommand()
        );
    }

    /// <summary>
    /// Creates an instance of the <see cref="ExcludeIPsModalCommandContextWrapper"/> class.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <param name="connectionObject">The connection object.</param>
    /// <returns>An instance of the <see cref="ExcludeIPsModalCommandContextWrapper"/> class.</returns>
    public static ExcludeIPsModalCommandContextWrapper CreateExcludeIPsModalCommandContextWrapper(IServiceProvider serviceProvider, ConnectionObject connectionObject)
    {
        // Follows the same pattern as the SSID wrapper. Only the apply command carries the
        // connection object.
        return new ExcludeIPsModalCommandContextWrapper(
            ModalCommandFactory.CreateCloseModalCommand<HomePageState>(serviceProvider),
            HomePageCommandFactory.CreateAddExcludedIPCommand(),
            HomePageCommandFactory.CreateApplyExcludedIPsCommand(serviceProvider, connectionObject),
            HomePageCommandFactory.CreateRemoveExcludedIPCommand()
        );
    }

    /// <summary>
    /// Creates an instance of the <see cref="PinModalCommandContextWrapper"/> class.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns>An instance of the <see cref="PinModalCommandContextWrapper"/> class.</returns>
    public static PinModalCommandContextWrapper CreatePinModalCommandContextWrapper(IServiceProvider serviceProvider)
    {
        // The third slot holds the submit command.
        return new PinModalCommandContextWrapper(
            ModalCommandFactory.CreateCloseModalCommand<HomePageState>(serviceProvider),
            ModalCommandFactory.CreatePinCreateCommand(serviceProvider),
            ModalCommandFactory.CreatePinSubmitCommand(serviceProvider)
        );
    }

    /// <summary>
    /// Creates an instance of the <see cref="PinModalCommandContextWrapper"/> class whose submit
    /// command exports the connection once the PIN matches.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns>An instance of the <see cref="PinModalCommandContextWrapper"/> class.</returns>
    public static PinModalCommandContextWrapper CreatePinExportModalCommandContextWrapper(IServiceProvider serviceProvider)
    {
        return new PinModalCommandContextWrapper(
            ModalCommandFactory.CreateCloseModalCommand<HomePageState>(serviceProvider),
            ModalCommandFactory.CreatePinCreateCommand(serviceProvider),
            HomePageCommandFactory.CreateContextExportWithPinCommand(serviceProvider)
        );
    }

    /// <summary>
    /// Creates an instance of the <see cref="PinModalCommandContextWrapper"/> class.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns>An instance of the <see cref="PinModalCommandContextWrapper"/> class.</returns>
    public static PinModalCommandContextWrapper CreatePinDeleteModalCommandContextWrapper(IServiceProvider serviceProvider)
    {
        // Reuses PinModalCommandContextWrapper but puts the delete command in the third slot, so
        // any code that reads that slot runs delete in this variant.
        return new PinModalCommandContextWrapper(
            ModalCommandFactory.CreateCloseModalCommand<HomePageState>(serviceProvider),
            ModalCommandFactory.CreatePinCreateCommand(serviceProvider),
            ModalCommandFactory.CreatePinDeleteCommand(serviceProvider)
        );
    }

    /// <summary>
    /// Creates a <see cref="GuidedModalStateContextWrapper"/> instance.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns>A <see cref="GuidedModalStateContextWrapper"/> instance.</returns>
    public static GuidedModalStateContextWrapper CreateGuidedModalStateContextWrapper(IServiceProvider serviceProvider)
    {
        // The guided page and guided steps states are both required; the error navigator is typed
        // to the guided page view model.
        return new GuidedModalStateContextWrapper(
            serviceProvider.GetRequiredService<GuidedPageState>(),
            serviceProvider.GetRequiredService<GuidedStepsControlState>(),
            NavigatorFactory.CreateOpenErrorModalNavigator<Pages.Guided.GuidedPageVm, GuidedPageState>(serviceProvider)
        );
    }
}
