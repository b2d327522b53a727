/*
 * Builds the home page's commands as deferred factories: each static method returns a
 * CreateCommand holding a lambda, and that lambda resolves services from the IServiceProvider and
 * constructs the concrete command only when it is invoked with its arguments (a view model, or a
 * VmBase plus ConnectionObject for context-menu entries) and an Action<Exception> callback.
 * Navigators from NavigatorFactory and wrappers from HomePageCommandContextWrapperFactory are also
 * created inside the lambda, so each created command gets its own instances. Values passed to the
 * factory method itself, such as a VmBase, a ConnectionObject or a flag, are captured by the
 * closure and reused for every command that lambda builds. GetRequiredService throws when a type
 * is not registered, so a missing registration shows up when a command is created, not when the
 * factory method runs.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Commands;
using Solvelia.SSLVPN.Gui.Commands.ContextMenu;
using Solvelia.SSLVPN.Gui.Commands.Home;
using Solvelia.SSLVPN.Gui.Commands.LoginData;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapperFactories;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.Pages.Modals;
using Solvelia.SSLVPN.Gui.Pages.Pin;
using Solvelia.SSLVPN.Gui.Pages.Settings;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories;

/// <summary>
/// Holds no state of its own; the captured serviceProvider is the only link between a created
/// command and the container, so every factory method needs a provider that can still resolve
/// services when the command is built.
/// </summary>
internal class HomePageCommandFactory
{
    #region layout actions
    /// <summary>
    /// Gives the command the ApplicationStore and a navigator to the collapsed layout typed on
    /// HomePageVm, built fresh on each invocation; CreateExpandCommand below is the counterpart and
    /// uses the main layout navigator for the same view model.
    /// </summary>
    public static CreateCommand<SelectedConnectionVm> CreateCollapseCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<SelectedConnectionVm>((SelectedConnectionVm selectedConnectionVm, Action<Exception> exception) =>
        {
            return new CollapseCommand(serviceProvider.GetRequiredService<ApplicationStore>(), NavigatorFactory.CreateCollapsedLayoudNavigator<HomePageVm>(serviceProvider), exception);
        });
    }

    public static CreateCommand<SelectedConnectionVm> CreateExpandCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<SelectedConnectionVm>((SelectedConnectionVm selectedConnectionVm, Action<Exception> exception) =>
        {
            return new ExpandCommand(serviceProvider.GetRequiredService<ApplicationStore>(), NavigatorFactory.CreateMainLayoutNavigator<HomePageVm>(serviceProvider), exception);
        });
    }

    /// <summary>
    /// Combines the shared connection context wrapper, the HomePageState resolved from the
    /// container and the modal view model that raised the command, so the reset acts on whatever
    /// that modal is showing.
    /// </summary>
    public static CreateCommand<InteraktiveModalVm> CreateResetLoginDataCommand(IServiceProvider serviceProvider) 
    {
        return new CreateCommand<InteraktiveModalVm>((InteraktiveModalVm interaktiveModalVm, Action<Exception> exception) =>
        {
            return new ResetLoginDataCommand(HomePageCommandContextWrapperFactory.CreateHomePageConnetionContextWrapper(serviceProvider), serviceProvider.GetRequiredService<Gui.States.HomePageState>(), interaktiveModalVm, exception);
        });
    }

    /// <summary>
    /// Only the HomePageState and the modal view model are passed on; the exception callback
    /// received by the lambda is not handed to this command, so it has no way to report errors
    /// through it.
    /// </summary>
    public static CreateCommand<InteraktiveModalVm> CreateCloseResetLoginDataCommand (IServiceProvider serviceProvider) 
    {
        return new CreateCommand<InteraktiveModalVm>((InteraktiveModalVm interaktiveModalVm, Action<Exception> exception) =>
        {
            return new CloseResetLoginDataCommand(serviceProvider.GetRequiredService<Gui.States.HomePageState>(), interaktiveModalVm);
        });
    }

    /// <summary>
    /// Connects from the credentials dialog: the dialog's view model supplies the entered data, and
    /// the close-modal navigator typed on HomePageState is handed over so the command can dismiss
    /// the dialog.
    /// </summary>
    public static CreateCommand<CredentialsDialogModalVm> CreateCredentialsDialogConnectCommand(IServiceProvider serviceProvider) 
    {
        return new CreateCommand<CredentialsDialogModalVm>((CredentialsDialogModalVm viewModel, Action<Exception> exception) =>
        {
            return new ModalConnectCommand(viewModel, HomePageCommandContextWrapperFactory.CreateHomePageConnetionContextWrapper(serviceProvider), serviceProvider.GetRequiredService<IAppSettingsHandler>(), NavigatorFactory.CreateCloseModalNavigator<Gui.States.HomePageState>(serviceProvider), exception);
        });
    }

    /// <summary>
    /// Uses the parameterless CreateCommand form, so the lambda gets neither a view model nor an
    /// exception callback; the NavigateCommand only runs the close-modal navigator for
    /// HomePageState.
    /// </summary>
    public static CreateCommand CreateCancelCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() =>
        {
            return new NavigateCommand(NavigatorFactory.CreateCloseModalNavigator<Gui.States.HomePageState>(serviceProvider));
        });
    }

    /// <summary>
    /// The command is built with no arguments, so nothing from the container reaches it.
    /// </summary>
    public static CreateCommand CreateShowLocationSettingsCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() =>
        {
            return new ShowLocationSettingsCommand();
        });
    }

    /// <summary>
    /// Builds two separate wrappers per invocation, one for the connection context and one for
    /// navigation, alongside the settings handler and the selected connection's view model; the
    /// context-menu connect below takes the same pieces plus a context-menu wrapper.
    /// </summary>
    public static CreateCommand<SelectedConnectionVm> CreateConnectCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<SelectedConnectionVm>((SelectedConnectionVm selectedconnectionVm, Action<Exception> exception) =>
        {
            return new ConnectCommand(HomePageCommandContextWrapperFactory.CreateHomePageConnetionContextWrapper(serviceProvider), serviceProvider.GetRequiredService<IAppSettingsHandler>(), selectedconnectionVm, HomePageCommandContextWrapperFactory.CreateHomePageCommandNavigationContextWrapper(serviceProvider), exception);
        });
    }

    /// <summary>
    /// Unlike connect, this resolves IConnectionHandler directly instead of going through the
    /// connection context wrapper, and passes the selected connection's view model with it.
    /// </summary>
    public static CreateCommand<SelectedConnectionVm> CreateDisconnectCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<SelectedConnectionVm>((SelectedConnectionVm selectedconnectionVm, Action<Exception> exception) =>
        {
            return new DisconnectCommand(selectedconnectionVm, serviceProvider.GetRequiredService<IConnectionHandler>(), exception);
        });
    }

    /// <summary>
    /// Navigates back to the connections collection by running that navigator through a plain
    /// NavigateCommand, with no view model or callback involved.
    /// </summary>
    public static CreateCommand CreateCloseDetailsCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() =>
        {
            return new NavigateCommand(NavigatorFactory.CreateConnectionsCollectionNavigator(serviceProvider));
        });
    }

    /// <summary>
    /// Opens the import page through the main layout navigator typed on ImportPageVm.
    /// </summary>
    public static CreateCommand CreateImportPageNavigateCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() =>
        {
            return new NavigateCommand(NavigatorFactory.CreateMainLayoutNavigator<Pages.Import.ImportPageVm>(serviceProvider));
        });
    }
    #endregion

    #region contextMenu 
    /// <summary>
    /// Context-menu factories take two arguments per invocation: the VmBase hosting the menu and
    /// the ConnectionObject it was opened on. The context-menu wrapper bundles those two, so the
    /// command acts on the clicked connection instead of the current selection.
    /// </summary>
    public static CreateCommand<VmBase, ConnectionObject> CreateContextConnectComand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<VmBase, ConnectionObject>((VmBase vmBase, ConnectionObject connectionObject, Action<Exception> exception) =>
        {
            return new ContextConnectCommand(HomePageCommandContextWrapperFactory.CreateHomePageConnetionContextWrapper(serviceProvider), serviceProvider.GetRequiredService<IAppSettingsHandler>(),
                HomePageCommandContextWrapperFactory.CreateHomePageCommandContexMenuContextWrapper(connectionObject, vmBase), 
                HomePageCommandContextWrapperFactory.CreateHomePageCommandNavigationContextWrapper(serviceProvider), exception);
        });
    }

    /// <summary>
    /// Pairs IConnectionHandler with the context-menu wrapper for the clicked connection; no
    /// navigation is involved.
    /// </summary>
    public static CreateCommand<VmBase, ConnectionObject> CreateContextDisconnectComand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<VmBase, ConnectionObject>((VmBase vmBase, ConnectionObject connectionObject, Action<Exception> exception) =>
        {
            return new ContextDisconnectCommand(serviceProvider.GetRequiredService<IConnectionHandler>(), 
                HomePageCommandContextWrapperFactory.CreateHomePageCommandContexMenuContextWrapper(connectionObject,vmBase), exception);
        });
    }

    /// <summary>
    /// Uses the connection context wrapper together with the context-menu wrapper; the same pairing
    /// is used by the delete command further down.
    /// </summary>
    public static CreateCommand<VmBase, ConnectionObject> CreateContextDeleteCredentialsCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<VmBase, ConnectionObject>((VmBase vmBase, ConnectionObject connectionObject, Action<Exception> exception) =>
        {
            return new ContextDeleteCredentialsCommand(HomePageCommandContextWrapperFactory.CreateHomePageConnetionContextWrapper(serviceProvider), 
                HomePageCommandContextWrapperFactory.CreateHomePageCommandContexMenuContextWrapper(connectionObject, vmBase), exception);
        });
    }

    /// <summary>
    /// Resolves both ApplicationStore and IConnectionStore and builds two navigators, the main
    /// layout one for HomePageVm and the connection details one; the exception callback is not
    /// passed to this command.
    /// </summary>
    public static CreateCommand<VmBase, ConnectionObject> CreateContextShowDetailsCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<VmBase, ConnectionObject>((VmBase vmBase,ConnectionObject connectionObject, Action<Exception> exception) =>
        {
            return new ContextShowDetailsCommand(serviceProvider.GetRequiredService<ApplicationStore>(), serviceProvider.GetRequiredService<IConnectionStore>(), 
                HomePageCommandContextWrapperFactory.CreateHomePageCommandContexMenuContextWrapper(connectionObject, vmBase), NavigatorFactory.CreateMainLayoutNavigator<HomePageVm>(serviceProvider),
                NavigatorFactory.CreateConnectionsDetailsNavigator(serviceProvider));
        });
    }

    /// <summary>
    /// Same construction as deleting credentials: connection context wrapper plus the context-menu
    /// wrapper for the clicked connection.
    /// </summary>
    public static CreateCommand<VmBase, ConnectionObject> CreateContextDeleteCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<VmBase, ConnectionObject>((VmBase vmBase,ConnectionObject connectionObject, Action<Exception> exception) =>
        {
            return new ContextDeleteCommand(HomePageCommandContextWrapperFactory.CreateHomePageConnetionContextWrapper(serviceProvider), 
                HomePageCommandContextWrapperFactory.CreateHomePageCommandContexMenuContextWrapper(connectionObject,vmBase), exception);
        });
    }

    /// <summary>
    /// Both diagnosis navigators are created with the ConnectionObject from this invocation, giving
    /// the command a normal and a portable target bound to the same connection; the exception
    /// callback is not forwarded.
    /// </summary>
    public static CreateCommand<ConnectionObject> CreateContextDiagnosisCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<ConnectionObject>((ConnectionObject connectionObject, Action<Exception> exception) =>
        {
            return new NavigateDiagnosisCommand(serviceProvider.GetRequiredService<ApplicationStore>(), NavigatorFactory.CreateDiagnosisPageNavigator(serviceProvider, connectionObject), 
                NavigatorFactory.CreatePortableDiagnosisPageNavigator(serviceProvider, connectionObject));
        });
    }

    /// <summary>
    /// The editor page navigator is bound to the ConnectionObject given at invocation, and
    /// NavigateCollapsedCommand also receives the ApplicationStore.
    /// </summary>
    public static CreateCommand<ConnectionObject> CreateContextEditConnectionCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<ConnectionObject>((ConnectionObject connectionObject, Action<Exception> exception) =>
        {
            return new NavigateCollapsedCommand(serviceProvider.GetRequiredService<ApplicationStore>(), NavigatorFactory.CreateEditorPageNavigator(serviceProvider, connectionObject));
        });
    }

    /// <summary>
    /// Hands over a MinToMaxSize navigator for HomePageVm and the edit-credential modal navigator;
    /// the modal opened here is completed by the command from CreateSaveCredentialsCommand.
    /// </summary>
    public static CreateCommand<VmBase, ConnectionObject> CreateContextEditCredentialsCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<VmBase, ConnectionObject>((VmBase vmBase, ConnectionObject connectionObject, Action<Exception> exception) =>
        {
            return new ContextEditCredentialsCommand(HomePageCommandContextWrapperFactory.CreateHomePageCommandContexMenuContextWrapper(connectionObject, vmBase), 
                NavigatorFactory.CreateMinToMaxSizeNavigator<HomePageVm>(serviceProvider), NavigatorFactory.CreateEditCredentialModalNavigator(serviceProvider), exception);
        });
    }

    /// <summary>
    /// Saves from the edit-credential modal's view model through the connection context wrapper,
    /// and receives the close-modal navigator typed on HomePageState for dismissing the modal.
    /// </summary>
    public static CreateCommand<EditCredentialModalVm> CreateSaveCredentialsCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<EditCredentialModalVm>((EditCredentialModalVm editCredentialModalVm, Action<Exception> exception) =>
        {
            return new SaveCredetialsCommand(HomePageCommandContextWrapperFactory.CreateHomePageConnetionContextWrapper(serviceProvider), editCredentialModalVm,
                NavigatorFactory.CreateCloseModalNavigator<Gui.States.HomePageState>(serviceProvider), exception);
        });
    }

    /// <summary>
    /// Follows the same two-navigator pattern as editing credentials but targets the
    /// connection-name modal; CreateSaveConnectionNameCommand supplies the matching save step.
    /// </summary>
    public static CreateCommand<VmBase, ConnectionObject> CreateContextRenameConnectionCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<VmBase, ConnectionObject>((VmBase vmBase, ConnectionObject connectionObject, Action<Exception> exception) =>
        {
            return new ContextRenameConnectionCommand(HomePageCommandContextWrapperFactory.CreateHomePageCommandContexMenuContextWrapper(connectionObject, vmBase),
                NavigatorFactory.CreateMinToMaxSizeNavigator<HomePageVm>(serviceProvider), NavigatorFactory.CreateEditConnectionNameModalNavigator(serviceProvider), exception);
        });
    }

    /// <summary>
    /// The modal's view model is passed after the navigator here, unlike the credentials save, so
    /// the constructor order differs between the two save commands.
    /// </summary>
    public static CreateCommand<RenameConnectionModalVm> CreateSaveConnectionNameCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<RenameConnectionModalVm>((RenameConnectionModalVm editConnectionNameVm, Action<Exception> exception) =>
        {
            return new SaveConnectionNameCommand(HomePageCommandContextWrapperFactory.CreateHomePageConnetionContextWrapper(serviceProvider),
                NavigatorFactory.CreateCloseModalNavigator<Gui.States.HomePageState>(serviceProvider), editConnectionNameVm, exception);
        });
    }

    /// <summary>
    /// vmBase and showWarning are fixed when this factory method is called, so one CreateCommand is
    /// tied to a single view model and warning setting; only the ConnectionObject changes per
    /// invocation. Both the context-menu wrapper and the exclude navigation wrapper are built from
    /// that captured vmBase.
    /// </summary>
    public static CreateCommand<ConnectionObject> CreateContextExcludeSSIDCommand(IServiceProvider serviceProvider, VmBase vmBase, bool showWarning)
    {
        return new CreateCommand<ConnectionObject>((ConnectionObject connectionObject, Action<Exception> exception) =>
        {
            return new ContextExcludeSSIDCommand(serviceProvider.GetRequiredService<ApplicationStore>(),
                HomePageCommandContextWrapperFactory.CreateHomePageCommandContexMenuContextWrapper(connectionObject, vmBase), 
                HomePageCommandContextWrapperFactory.CreateHomePageCommandExcludeNavigationContextWrapper(serviceProvider, vmBase), exception, showWarning);
        });
    }

    /// <summary>
    /// Needs no services; the command works only on the exclusion modal's view model handed to the
    /// lambda.
    /// </summary>
    public static CreateCommand<ExcludeSSIDModalControlVm> CreateAddSSIDCommand()
    {
        return new CreateCommand<ExcludeSSIDModalControlVm>((ExcludeSSIDModalControlVm excludeSSIDModalControlVm, Action<Exception> exception) =>
        {
            return new AddExcludedSSIDCommand(excludeSSIDModalControlVm, exception);
        });
    }

    /// <summary>
    /// Uses the two-argument form where the second argument is the SSID string to remove, passed
    /// first to the command's constructor.
    /// </summary>
    public static CreateCommand<ExcludeSSIDModalControlVm, string> CreateRemoveSSIDCommand()
    {
        return new CreateCommand<ExcludeSSIDModalControlVm, string>((ExcludeSSIDModalControlVm excludeSSIDModalControlVm, string ssid, Action<Exception> exception) =>
        {
            return new RemoveExcludedSSIDCommand(ssid, excludeSSIDModalControlVm, exception);
        });
    }

    /// <summary>
    /// The ConnectionObject is captured at factory time rather than received per invocation, so
    /// applying exclusions for a different connection needs a new call to this method. The handler
    /// and close-modal navigator let the command store the list and then dismiss the modal.
    /// </summary>
    public static CreateCommand<ExcludeSSIDModalControlVm> CreateApplyExcludedSSIDsCommand(IServiceProvider serviceProvider, ConnectionObject connectionObject)
    {
        return new CreateCommand<ExcludeSSIDModalControlVm>((ExcludeSSIDModalControlVm excludeSSIDModalControlVm, Action<Exception> exception) =>
        {
            return new ApplyExcludedSSIDCommand(serviceProvider.GetRequiredService<IConnectionHandler>(), excludeSSIDModalControlVm, connectionObject, 
                NavigatorFactory.CreateCloseModalNavigator<Gui.States.HomePageState>(serviceProvider), exception);
        });
    }

    /// <summary>
    /// Same capture pattern as the SSID exclusion: vmBase is fixed per factory call and feeds both
    /// wrappers, while the connection comes with each invocation; there is no warning flag here.
    /// </summary>
    public static CreateCommand<ConnectionObject> CreateContextExcludeIPsCommand(IServiceProvider serviceProvider, VmBase vmBase)
    {
        return new CreateCommand<ConnectionObject>((ConnectionObject connectionObject, Action<Exception> exception) =>
        {
            return new ContextExcludeIPsCommand(serviceProvider.GetRequiredService<ApplicationStore>(),
                HomePageCommandContextWrapperFactory.CreateHomePageCommandContexMenuContextWrapper(connectionObject, vmBase), 
                HomePageCommandContextWrapperFactory.CreateHomePageCommandExcludeIPsNavigationContextWrapper(serviceProvider, vmBase), exception);
        });
    }

    /// <summary>
    /// Like adding an SSID, this depends only on the IP exclusion modal's view model.
    /// </summary>
    public static CreateCommand<ExcludeIPsModalControlVm> CreateAddExcludedIPCommand()
    {
        return new CreateCommand<ExcludeIPsModalControlVm>((ExcludeIPsModalControlVm excludeIPModalControlVm, Action<Exception> exception) =>
        {
            return new AddExcludedIPCommand(excludeIPModalControlVm, exception);
        });
    }

    /// <summary>
    /// The second invocation argument is the IP entry as a string, which the command receives ahead
    /// of the view model.
    /// </summary>
    public static CreateCommand<ExcludeIPsModalControlVm, string> CreateRemoveExcludedIPCommand()
    {
        return new CreateCommand<ExcludeIPsModalControlVm, string>((ExcludeIPsModalControlVm excludeIPModalControlVm, string ipString, Action<Exception> exception) => 
        {
            return new RemoveExcludedIPCommand(ipString, excludeIPModalControlVm, exception);
        });
    }

    /// <summary>
    /// The connection is again captured when the factory is called; the command gets
    /// IConnectionHandler to store the result and the HomePageState close-modal navigator to
    /// dismiss the modal.
    /// </summary>
    public static CreateCommand<ExcludeIPsModalControlVm> CreateApplyExcludedIPsCommand(IServiceProvider serviceProvider, ConnectionObject connectionObject)
    {
        return new CreateCommand<ExcludeIPsModalControlVm>((ExcludeIPsModalControlVm excludeIPModalControlVm, Action<Exception> exception) =>
        {
            return new ApplyExcludedIPsCommand(serviceProvider.GetRequiredService<IConnectionHandler>(), excludeIPModalControlVm, connectionObject,
                NavigatorFactory.CreateCloseModalNavigator<Gui.States.HomePageState>(serviceProvider), exception);
        });
    }

    /// <summary>
    /// Search works only on the scroll viewer's view model and needs no container services.
    /// </summary>
    public static CreateCommand<ConnectionsScrollViewerControlVm> CreateSearchCommand()
    {
        return new CreateCommand<ConnectionsScrollViewerControlVm>((ConnectionsScrollViewerControlVm connectionsScrollViewerControlVm, Action<Exception> exception) =>
        {
            return new SearchConnectionsCommand(connectionsScrollViewerControlVm, exception);
        });
    }

    /// <summary>
    /// Opens the pin modal in Create mode after a MinToMaxSize navigation for HomePageVm; the
    /// delete variant below uses Submit mode instead.
    /// </summary>
    public static CreateCommand<VmBase, ConnectionObject> CreateContextAddPinCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<VmBase, ConnectionObject>((VmBase vmBase, ConnectionObject connectionObject, Action<Exception> exception) =>
        {
            return new ContextAddPinCommand(HomePageCommandContextWrapperFactory.CreateHomePageCommandContexMenuContextWrapper(connectionObject, vmBase),
                NavigatorFactory.CreateMinToMaxSizeNavigator<HomePageVm>(serviceProvider), NavigatorFactory.CreatePinModalControlNavigator(serviceProvider, Enumerations.PinCreationTypes.Create), exception);
        });
    }

    /// <summary>
    /// Passes the navigators before the context-menu wrapper, and the delete-pin navigator is
    /// created with PinCreationTypes.Submit.
    /// </summary>
    public static CreateCommand<VmBase, ConnectionObject> CreateContextDeletePinCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<VmBase, ConnectionObject>((VmBase vmBase, ConnectionObject connectionObject, Action<Exception> exception) =>
        {
            return new ContextDeletePinCommand(NavigatorFactory.CreateMinToMaxSizeNavigator<HomePageVm>(serviceProvider), NavigatorFactory.CreateDeletePinNavigator(serviceProvider, Enumerations.PinCreationTypes.Submit),
                HomePageCommandContextWrapperFactory.CreateHomePageCommandContexMenuContextWrapper(connectionObject, vmBase), exception);
        });
    }

    /// <summary>
    /// Wraps the ConnectionObject into a ParamaterNavigateCommand so the Submit-mode pin modal
    /// navigator receives it as its parameter; the exception callback the lambda gets is not used.
    /// </summary>
    public static CreateCommand<ConnectionObject> CreateContextDeletePinNavigatorCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<ConnectionObject>((ConnectionObject connectionObject, Action<Exception> excetpion) =>
        {
            return new ParamaterNavigateCommand<ConnectionObject>(connectionObject, NavigatorFactory.CreatePinModalControlNavigator(serviceProvider, Enumerations.PinCreationTypes.Submit));
        });
    }

    /// <summary>
    /// isCancel is captured per factory call, so getting both the submit and the cancel behaviour
    /// takes two calls. Unlike most commands here, the exception callback goes into the
    /// undefined-credentials wrapper together with the modal's view model, not directly into the
    /// command.
    /// </summary>
    public static CreateCommand<UndefinedCredentialsModalVm> CreateUndefinedCredentialsCommand(IServiceProvider serviceProvider, bool isCancel)
    {
        return new CreateCommand<UndefinedCredentialsModalVm>((UndefinedCredentialsModalVm undefinedCredentialsModalVm, Action<Exception> exception) =>
        {
            return new UndefinedCredentialsSubmitCommand(HomePageCommandContextWrapperFactory.CreateHomePageConnetionContextWrapper(serviceProvider), 
                HomePageCommandContextWrapperFactory.CreateHomePageCommandUndefinedCredentialsContextWrapper(serviceProvider, undefinedCredentialsModalVm, exception, isCancel));
        });
    }

    /// <summary>
    /// Resolves IConnectionHandler and HomePageState and passes the pin modal's view model, through
    /// which the command gets the entered pin.
    /// </summary>
    public static CreateCommand<PinModalControlVm> CreateContextExportWithPinCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<PinModalControlVm>((PinModalControlVm pinModalControlVm, Action<Exception> exception) =>
        {
            return new ContextExportWithPinCommand(serviceProvider.GetRequiredService<IConnectionHandler>(), serviceProvider.GetRequiredService<Gui.States.HomePageState>(), pinModalControlVm, exception);
        });
    }
    #endregion

}
