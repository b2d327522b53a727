/*
 * Builds every modal dialog view model the GUI shows, wiring each one to a page state and to the
 * commands, navigators and item factories it needs. Every method takes the dependency injection
 * container and resolves states or stores with GetRequiredService, which throws if that type is
 * not registered. Commands and context wrappers come from the other command and wrapper factories.
 * The generic state type parameter chooses which registered page state a modal is bound to, and in
 * most methods its close or navigate commands are built for that same state.
 */
using System;
using System.Security;
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.Pages.Import;
using Solvelia.SSLVPN.Gui.Pages.Information;
using Solvelia.SSLVPN.Gui.Pages.Modals;
using Solvelia.SSLVPN.Gui.Pages.Guided;
using Solvelia.SSLVPN.Gui.Pages.Pin;
using Solvelia.SSLVPN.Gui.Pages.OTP;
using Solvelia.SSLVPN.Gui.Pages.Portable;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Gui.Pages.Settings.SettingsTabs;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories;

/// <summary>
/// Stateless and static, so callers must pass the container on every call; nothing is cached
/// between calls.
/// </summary>
internal static class ModalVmFactory
{
    public static MultiExportModalVm CreateMultiExportModalVm<TStateBase>(IServiceProvider serviceProvider) where TStateBase : HomePageState
    {
        // The lambda is a per-item factory: the modal supplies a connection object and itself, so
        // each export row can refer back to the modal that owns it.
        return new MultiExportModalVm(
            ModalContextWrapperFactory.CreateMultiModalContextWrapper<TStateBase>(serviceProvider),
            (connectionObject, multiExportModalVm) => ModalControlVmFactory.CreateExportItemControlVm(connectionObject, multiExportModalVm),
            EditorCommandFactory.CreateExportAllCommand<TStateBase>(serviceProvider)
        );
    }

    /// <summary>
    /// Limited to HomePageState subtypes, like the export variant, because both take their shared
    /// context from CreateMultiModalContextWrapper for that state.
    /// </summary>
    public static MultiDeleteModalVm CreateMultiDeleteModalVm<TStateBase>(IServiceProvider serviceProvider) where TStateBase : HomePageState
    {
        return new MultiDeleteModalVm(
            ModalContextWrapperFactory.CreateMultiModalContextWrapper<TStateBase>(serviceProvider),
            (connectionObject, multiDeleteModalVm) => ModalControlVmFactory.CreateDeleteItemControlVm(connectionObject, multiDeleteModalVm),
            EditorCommandFactory.CreateMultiDeleteCommand<TStateBase>(serviceProvider)
        );
    }

    public static MultiImportSuccessModalVm CreateMultiImportSuccessModalVm<TStateBase>(IServiceProvider serviceProvider, ImportObject importObject) where TStateBase : StateBase
    {
        // Closing this modal also navigates to ImportPageVm under the same state type, whereas the
        // error variant below only closes.
        return new MultiImportSuccessModalVm(
            serviceProvider.GetRequiredService<TStateBase>(),
            importObject,
            ModalCommandFactory.CreateCloseAndNavigateCommand<ImportPageVm, TStateBase>(serviceProvider)
        );
    }

    public static MultiImportErrorModalVm CreateMultiImportErrorModalVm<TStateBase>(IServiceProvider serviceProvider, ImportObject importObject) where TStateBase : StateBase
    {
        return new MultiImportErrorModalVm(
            serviceProvider.GetRequiredService<TStateBase>(),
            importObject,
            ModalCommandFactory.CreateCloseModalCommand<TStateBase>(serviceProvider)
        );
    }

    /// <summary>
    /// TViewModel only sets the navigation target of the first command; the second command closes
    /// the modal without navigating, so the view model holds both choices.
    /// </summary>
    public static ErrorMessageModalVm CreateErrorMessageModalVm<TViewModel, TStateBase>(IServiceProvider serviceProvider) where TViewModel : VmBase where TStateBase : StateBase
    {
        return new ErrorMessageModalVm(
            serviceProvider.GetRequiredService<TStateBase>(),
            ModalCommandFactory.CreateCloseAndNavigateCommand<TViewModel, TStateBase>(serviceProvider),
            ModalCommandFactory.CreateCloseModalCommand<TStateBase>(serviceProvider)
        );
    }

    public static TimedErrorMessageModalVm CreateTimedErrorMessageModalVm<TStateBase>(IServiceProvider serviceProvider) where TStateBase : StateBase
    {
        // Unlike the information variant below, the only command comes from CreateShutdownComand,
        // so dismissing this timed modal goes through the shutdown command rather than a modal
        // close.
        return new TimedErrorMessageModalVm(
            serviceProvider.GetRequiredService<TStateBase>(),
            CloseCommandFactory.CreateShutdownComand()
        );
    }

    /// <summary>
    /// Reuses the TimedErrorMessageModalVm type and differs from the error variant only in its
    /// command, which closes the modal for TStateBase.
    /// </summary>
    public static TimedErrorMessageModalVm CreateTimedInformationMessageModalVm<TStateBase>(IServiceProvider serviceProvider) where TStateBase : StateBase
    {
        return new TimedErrorMessageModalVm(
            serviceProvider.GetRequiredService<TStateBase>(),
            ModalCommandFactory.CreateCloseModalCommand<TStateBase>(serviceProvider)
        );
    }

    /// <summary>
    /// The caller supplies the submit and cancel command creators, so this one modal type serves
    /// any yes/no interaction without a dedicated factory method.
    /// </summary>
    public static InteraktiveModalVm CreateInteraktiveModalVm<TStateBase>(IServiceProvider serviceProvider, CreateCommand createSubmitCommand, CreateCommand createCancelCommand) where TStateBase : StateBase
    {
        return new InteraktiveModalVm(
            serviceProvider.GetRequiredService<TStateBase>(),
            createSubmitCommand,
            createCancelCommand 
        );
    }

    public static EditCredentialModalVm CreateEditCredentialModalVm(IServiceProvider serviceProvider, ConnectionObject connectionObject)
    {
        // Edit, rename, exclusion, PIN and undefined-credentials modals all share
        // CreateHomePageModalStateContextWrapper, so they open over the home page state.
        return new EditCredentialModalVm(
            ModalContextWrapperFactory.CreateHomePageModalStateContextWrapper(serviceProvider),
            connectionObject,
            HomePageCommandFactory.CreateSaveCredentialsCommand(serviceProvider),
            HomePageCommandFactory.CreateCancelCommand(serviceProvider)
        );
    }

    public static CredentialsDialogModalVm CreateCredentialsDialogModalVm(IServiceProvider serviceProvider, ConnectionObject connectionObject)
    {
        // Besides the home page wrapper it also gets the ApplicationStore, which the editing modal
        // above does not receive.
        return new CredentialsDialogModalVm(
            serviceProvider.GetRequiredService<ApplicationStore>(),
            ModalContextWrapperFactory.CreateHomePageModalStateContextWrapper(serviceProvider),
            connectionObject,
            HomePageCommandFactory.CreateCredentialsDialogConnectCommand(serviceProvider),
            HomePageCommandFactory.CreateCancelCommand(serviceProvider)
        );
    }

    public static RenameConnectionModalVm CreateEditConnectionNameModalVm(IServiceProvider serviceProvider, ConnectionObject connectionObject)
    {
        // Builds a RenameConnectionModalVm although the method name says EditConnectionName;
        // callers must use this name.
        return new RenameConnectionModalVm(
            ModalContextWrapperFactory.CreateHomePageModalStateContextWrapper(serviceProvider),
            connectionObject,
            HomePageCommandFactory.CreateSaveConnectionNameCommand(serviceProvider),
            HomePageCommandFactory.CreateCancelCommand(serviceProvider)
        );
    }

    public static ExcludeSSIDModalControlVm CreateExcludeSSIDModalControlVm(IServiceProvider serviceProvider, ConnectionObject connectionObject)
    {
        // The command wrapper is built for this specific connection, while the item lambda
        // receives an SSID and a remove command from the modal and builds one list row from them.
        return new ExcludeSSIDModalControlVm(
            ModalContextWrapperFactory.CreateHomePageModalStateContextWrapper(serviceProvider),
            connectionObject,
            ModalContextWrapperFactory.CreateExcludeSsidModalCommandContextWrapper(serviceProvider, connectionObject),
            (ssid, removeCommand) => ModalControlVmFactory.CreateExcludedSSIDItemControlVm(ssid, removeCommand)
        );
    }

    public static ExcludeIPsModalControlVm CreateExcludeIPsModalControlVm(IServiceProvider serviceProvider, ConnectionObject connectionObject)
    {
        // Same layout as the SSID exclusion modal: a command wrapper per connection and a row
        // factory given an IP and its remove command.
        return new ExcludeIPsModalControlVm(
            ModalContextWrapperFactory.CreateHomePageModalStateContextWrapper(serviceProvider),
            connectionObject,
            ModalContextWrapperFactory.CreateExcludeIPsModalCommandContextWrapper(serviceProvider, connectionObject),
            (ip, removeCommand) => ModalControlVmFactory.CreateExcludedIPsItemControlVm(ip, removeCommand)
        );
    }

    public static UndefinedCredentialsModalVm CreateUndefinedCredentialsModalVm(IServiceProvider serviceProvider, ConnectionObject connectionObject)
    {
        // Both commands come from the same factory and differ only in the flag, false first and
        // true second; swapping them swaps the two buttons' behaviour.
        return new UndefinedCredentialsModalVm(
            ModalContextWrapperFactory.CreateHomePageModalStateContextWrapper(serviceProvider),
            connectionObject,
            HomePageCommandFactory.CreateUndefinedCredentialsCommand(serviceProvider, false),
            HomePageCommandFactory.CreateUndefinedCredentialsCommand(serviceProvider, true)
        );
    }

    public static LocationWarningModalVm CreateLocationWarningModalVm(IServiceProvider serviceProvider, ConnectionObject connectionObject, VmBase vmBase)
    {
        // No state or context wrapper is passed; the caller's vmBase goes to the exclude-SSID
        // command, here with false.
        return new LocationWarningModalVm(
            connectionObject,
            HomePageCommandFactory.CreateContextExcludeSSIDCommand(serviceProvider, vmBase, false),
            HomePageCommandFactory.CreateShowLocationSettingsCommand(serviceProvider)
        );
    }

    public static EulaModalControlVm CreateEulaModalControlVm(IServiceProvider serviceProvider)
    {
        // Its close command targets InformationPageState, so the EULA modal closes within the
        // information page's state.
        return new EulaModalControlVm(
            serviceProvider.GetRequiredService<ApplicationStore>(),
            ModalCommandFactory.CreateCloseModalCommand<InformationPageState>(serviceProvider)
        );
    }

    public static GuidedServerCollectionModalVm CreateServerCollectionModalVm(IServiceProvider serviceProvider, ServerCollectionTypes serverCollectionTypes)
    {
        // The row factory lambda captures serviceProvider, so each server item can build its own
        // dependencies when the modal creates it, given a remote server and collection type.
        return new GuidedServerCollectionModalVm(
            ModalContextWrapperFactory.CreateGuidedModalStateContextWrapper(serviceProvider),
            serverCollectionTypes,
            (remoteServer, collectionType) => ModalControlVmFactory.CreateGuidedServerAddressItemControlVm(serviceProvider, remoteServer, collectionType),
            GuidedCommandFactory.CreateAddServerItemCommand(serviceProvider),
            ModalCommandFactory.CreateCloseModalCommand<GuidedPageState>(serviceProvider)
        );
    }

    public static PinModalControlVm CreatePinModalControlVm(IServiceProvider serviceProvider, ConnectionObject connectionObject, PinCreationTypes pinCreationTypes)
    {
        // The three PIN factories build the same PinModalControlVm from the same state wrapper;
        // only the command context wrapper differs, and that decides what a confirmed PIN does.
        return new PinModalControlVm(
            pinCreationTypes,
            ModalContextWrapperFactory.CreateHomePageModalStateContextWrapper(serviceProvider),
            connectionObject,
            ModalContextWrapperFactory.CreatePinModalCommandContextWrapper(serviceProvider)
        );
    }

    
    /// <summary>
    /// Like CreatePinModalControlVm, but its submit command exports the connection once the PIN
    /// matches.
    /// </summary>
    public static PinModalControlVm CreateExportWithPinModalControlVm(IServiceProvider serviceProvider, ConnectionObject connectionObject, PinCreationTypes pinCreationTypes)
    {
        // The shared part matches CreatePinModalControlVm; only the command context wrapper is
        // CreatePinExportModalCommandContextWrapper.
        return new PinModalControlVm(
            pinCreationTypes,
            ModalContextWrapperFactory.CreateHomePageModalStateContextWrapper(serviceProvider),
            connectionObject,
            ModalContextWrapperFactory.CreatePinExportModalCommandContextWrapper(serviceProvider)
        );
    }

    public static PinModalControlVm CreateDeletePinModalControlVm(IServiceProvider serviceProvider, ConnectionObject connectionObject, PinCreationTypes pinCreationTypes)
    {
        // Uses CreatePinDeleteModalCommandContextWrapper, so a confirmed PIN leads to the delete
        // path instead of export.
        return new PinModalControlVm(
            pinCreationTypes,
            ModalContextWrapperFactory.CreateHomePageModalStateContextWrapper(serviceProvider),
            connectionObject,
            ModalContextWrapperFactory.CreatePinDeleteModalCommandContextWrapper(serviceProvider)
        );
    }

    public static Func<ConnectionObject, OTPModalControlVm> CreateOTPModalControlVmFactory(IServiceProvider serviceProvider)
    {
        // Returns a delegate instead of a view model; HomePageState is resolved and the close,
        // submit and error-navigator factories are called each time it is invoked with a
        // connection, not once here.
        return (connectionObject) =>
            new OTPModalControlVm(
                serviceProvider.GetRequiredService<HomePageState>(),
                connectionObject,
                ModalCommandFactory.CreateOTPCloseCommand(serviceProvider),
                ModalCommandFactory.CreateOTPSubmitCommand(serviceProvider),
                NavigatorFactory.CreateOpenErrorModalNavigator<HomePageVm, HomePageState>(serviceProvider));
    }

    public static AppPasswordModalVm CreateAppPasswordModalVm(IServiceProvider serviceProvider)
    {
        // Receives no state or container and gets only the shutdown and password-submit commands.
        return new AppPasswordModalVm(
            CloseCommandFactory.CreateShutdownComand(),
            PortableCommandFactory.CreatePasswordSubmitCommand(serviceProvider)
        );
    }

    public static LocalConnectionImportModalVm CreateLocalConnectionImportModalVm(IServiceProvider serviceProvider)
    {
        // Two import commands from the same factory, true first and false second; constructor
        // position fixes which button gets which, and the main layout navigator targets
        // HomePageVm.
        return new LocalConnectionImportModalVm(
            serviceProvider.GetRequiredService<IClientLogger>(),
            serviceProvider.GetRequiredService<HomePageState>(),
            PortableCommandFactory.CreatePortableImportLocalConnectionsCommand(serviceProvider, true),
            PortableCommandFactory.CreatePortableImportLocalConnectionsCommand(serviceProvider, false),
            NavigatorFactory.CreateMainLayoutNavigator<HomePageVm>(serviceProvider)
        );
    }

    public static PreventDnsLeaksWarningModalVm CreatePreventDnsLeaksWarningModalVm<TStateBase>(IServiceProvider serviceProvider) where TStateBase : StateBase
    {
        // Applying the DNS-leak option uses a settings command, while dismissal closes the modal
        // for TStateBase.
        return new PreventDnsLeaksWarningModalVm(
            serviceProvider.GetRequiredService<TStateBase>(),
            SettingsCommandFactory.CreateApplyPreventDnsLeaksOptionCommand(serviceProvider),
            ModalCommandFactory.CreateCloseModalCommand<TStateBase>(serviceProvider)
        );
    }

}
