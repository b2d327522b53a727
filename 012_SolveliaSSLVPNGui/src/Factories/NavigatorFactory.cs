using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories;
using Solvelia.SSLVPN.Gui.Layouts;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Pages.Diagnosis;
using Solvelia.SSLVPN.Gui.Pages.Editor;
using Solvelia.SSLVPN.Gui.Pages.Guided;
using Solvelia.SSLVPN.Gui.Pages.Guided.CertificatesStep;
using Solvelia.SSLVPN.Gui.Pages.Guided.OptionsStep;
using Solvelia.SSLVPN.Gui.Pages.Guided.RemoteHostsStep;
using Solvelia.SSLVPN.Gui.Pages.Guided.SummaryStep;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.Pages.Import;
using Solvelia.SSLVPN.Gui.Pages.Information;
using Solvelia.SSLVPN.Gui.Pages.Information.Tabs;
using Solvelia.SSLVPN.Gui.Pages.Migration;
using Solvelia.SSLVPN.Gui.Pages.Modals;
using Solvelia.SSLVPN.Gui.Pages.Pin;
using Solvelia.SSLVPN.Gui.Pages.Portable;
using Solvelia.SSLVPN.Gui.Pages.Settings.SettingsTabs;
using Solvelia.SSLVPN.Gui.Pages.Updates;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;
using System;

namespace Solvelia.SSLVPN.Gui.Factories
{
    /// <summary>
    /// Builds every navigator the app uses from the service provider. State objects and stores are
    /// resolved when a navigator is built. Page and modal view models are passed as delegates, so
    /// they are resolved only when a navigation runs. Any type passed to GetRequiredService must be
    /// registered, or InvalidOperationException is thrown at that point.
    /// </summary>
    internal static class NavigatorFactory
    {
        /// <summary>
        /// creates the navigator for the collapsed layout
        /// </summary>
        /// <typeparam name="TViewModel">the type of the view model the navigator uses</typeparam>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>collapsed layout navigator</returns>
        public static CollapsedLayoutNavigator<TViewModel> CreateCollapsedLayoudNavigator<TViewModel>(IServiceProvider serviceProvider) where TViewModel : VmBase
        {
            // ApplicationStore and NavigatorState are resolved now and shared by the navigator.
            // The header, left menu, page and update view models are resolved only when the
            // navigator invokes each delegate, so building this navigator never constructs a page.
            return new CollapsedLayoutNavigator<TViewModel>(serviceProvider.GetRequiredService<ApplicationStore>(),
                                                            serviceProvider.GetRequiredService<NavigatorState>(),
                                                            () => serviceProvider.GetRequiredService<HeaderControlVm>(),
                                                            () => serviceProvider.GetRequiredService<LeftMenuControlVm>(),
                                                            () => serviceProvider.GetRequiredService<TViewModel>(),
                                                            () => ViewModelFactories.UpdateVmFactory.CreateUpdateAvaliableVm(serviceProvider))
            ;
        }

        /// <summary>
        /// creates the navigator for the main layout
        /// </summary>
        /// <typeparam name="TViewModel">the type of the view model the navigator uses</typeparam>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>main layout navigator</returns>
        public static MainLayoutNavigator<TViewModel> CreateMainLayoutNavigator<TViewModel>(IServiceProvider serviceProvider) where TViewModel : VmBase
        {
            // This takes the same arguments as the collapsed layout navigator, so both layouts
            // draw on the same state and the same set of view models. An unregistered TViewModel
            // fails on the first navigation, not when this navigator is built.
            return new MainLayoutNavigator<TViewModel>(serviceProvider.GetRequiredService<ApplicationStore>(),
                                                        serviceProvider.GetRequiredService<NavigatorState>(),
                                                        () => serviceProvider.GetRequiredService<HeaderControlVm>(),
                                                        () => serviceProvider.GetRequiredService<LeftMenuControlVm>(),
                                                        () => serviceProvider.GetRequiredService<TViewModel>(),
                                                        () => ViewModelFactories.UpdateVmFactory.CreateUpdateAvaliableVm(serviceProvider))
                                                    ;
        }


        /// <summary>
        /// creates the navigator for close modal
        /// </summary>
        /// <typeparam name="TStateBase">the type the navigator uses to update the state</typeparam>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>close modal navigator</returns>
        public static CloseModalNavigator<TStateBase> CreateCloseModalNavigator<TStateBase>(IServiceProvider serviceProvider) where TStateBase : StateBase
        {
            // The state is resolved once, so this navigator always closes the modal on that state
            // instance. It must be the same TStateBase the matching open navigator used, or the
            // modal it should close stays open.
            return new CloseModalNavigator<TStateBase>(serviceProvider.GetRequiredService<TStateBase>());
        }

        /// <summary>
        /// creates the infinitly opend modal navigator for errors
        /// </summary>
        /// <typeparam name="TViewModel">the type of the view model the navigator uses</typeparam>
        /// <typeparam name="TStateBase">the type the navigator uses to update the state</typeparam>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>infinitly opened modal navigator</returns>
        public static OpenModalNavigator<ErrorMessageModalVm, TStateBase> CreateOpenErrorModalNavigator<TViewModel, TStateBase>(IServiceProvider serviceProvider) where TViewModel : VmBase where TStateBase : StateBase
        {
            // The error view model is built inside the delegate, so each opening gets the modal
            // from the factory at that moment. TViewModel only picks the factory's generic
            // overload; the modal is shown on TStateBase.
            return new OpenModalNavigator<ErrorMessageModalVm, TStateBase>(serviceProvider.GetRequiredService<TStateBase>(),
                                                                            () => ModalVmFactory.CreateErrorMessageModalVm<TViewModel, TStateBase>(serviceProvider) );
        }

        /// <summary>
        /// creates the time limited opend modal navigator for errors
        /// </summary>
        /// <typeparam name="TStateBase">the type the navigator uses to update the state</typeparam>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>time limited opened modal navigator</returns>
        public static OpenModalNavigator<TimedErrorMessageModalVm, TStateBase> CreateTimedErrorModalNavigator<TStateBase>(IServiceProvider serviceProvider) where TStateBase : StateBase
        {
            // The timed error modal uses the same OpenModalNavigator as the open-ended error modal
            // and differs only in the view model the factory returns.
            return new OpenModalNavigator<TimedErrorMessageModalVm, TStateBase>(serviceProvider.GetRequiredService<TStateBase>(),
                                                                            () => ModalVmFactory.CreateTimedErrorMessageModalVm<TStateBase>(serviceProvider));
        }

        /// <summary>
        /// creates the blocked shutdown modal navigator
        /// </summary>
        /// <typeparam name="TStateBase">the type the navigator uses to update the state</typeparam>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>blocked shutdown or restart navigator</returns>
        public static OpenModalNavigator<InteraktiveModalVm, TStateBase> CreateBlockShutdownNavigator<TStateBase>(IServiceProvider serviceProvider) where TStateBase : StateBase
        {
            // Both commands are created when the modal opens. The first is the shutdown command.
            // The second closes the modal on TStateBase and navigates to the home page.
            return new OpenModalNavigator<InteraktiveModalVm, TStateBase>(serviceProvider.GetRequiredService<TStateBase>(),
                                                                                () => ModalVmFactory.CreateInteraktiveModalVm<TStateBase>(serviceProvider,
                                                                                                                                        CloseCommandFactory.CreateShutdownComand(),
                                                                                                                                        ModalCommandFactory.CreateCloseAndNavigateCommand<HomePageVm, TStateBase>(serviceProvider)));
        }

        /// <summary>
        /// creates the navigator function for the reset login data
        /// </summary>
        /// <typeparam name="TStateBase">the state the navigator uses to update the state</typeparam>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>navigator function for the reset login data</returns>
        public static Func<ConnectionObject, InteraktiveModalVm> CreateResetLoginDataNavigatorFactory<TStateBase>(IServiceProvider serviceProvider) where TStateBase : StateBase
        {
            // Returns a factory, not a navigator: each call builds a new modal for the given
            // connection. The header reads connectionObject.Connection.Name, so a null connection
            // or Connection throws here. usernameErrorType is set to ERROR_UNKNOWN when the modal
            // is built.
            return (connectionObject) => new InteraktiveModalVm(serviceProvider.GetRequiredService<TStateBase>(),
                connectionObject,
                HomePageCommandFactory.CreateResetLoginDataCommand(serviceProvider),
                HomePageCommandFactory.CreateCloseResetLoginDataCommand(serviceProvider),
                errorType: ErrorTypes.ERROR_UNKNOWN,
                connectionName: connectionObject.Connection.Name);
        }

        /// <summary>
        /// creates the observer to navigate to the blocked shut down modal
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>observer to navigator to the blocked shut down modal</returns>
        public static CompositeNavigator CreateOpenBlockshutdownModalNavigator(IServiceProvider serviceProvider)
        {
            // Order matters here. The home page is shown in the main layout first, then the block
            // shutdown modal opens on NavigatorState. If the order is reversed, the layout change
            // can replace the view the modal was opened over.
            return new CompositeNavigator(CreateMainLayoutNavigator<HomePageVm>(serviceProvider),
                                            CreateBlockShutdownNavigator<NavigatorState>(serviceProvider));
        }

        /// <summary>
        /// creates the navigator for the information modal
        /// </summary>
        /// <typeparam name="TStateBase">the state the navigator uses to update the state</typeparam>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>information modal navigator</returns>
        public static OpenModalNavigator<TimedErrorMessageModalVm, TStateBase> CreateTimedInformationModalNavigator<TStateBase>(IServiceProvider serviceProvider) where TStateBase : StateBase
        {
            // The information modal reuses the TimedErrorMessageModalVm type; only the factory
            // method differs. Code that checks the modal type cannot tell this modal from a timed
            // error.
            return new OpenModalNavigator<TimedErrorMessageModalVm, TStateBase>(serviceProvider.GetRequiredService<TStateBase>(),
                                                                            () => ModalVmFactory.CreateTimedInformationMessageModalVm<TStateBase>(serviceProvider));
        }

        /// <summary>
        /// creates the navigator for the import success modal
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>the import success navigator</returns>
        public static ParameterOpenModalNavigator<ImportObject, MultiImportSuccessModalVm, ImportPageState> CreateOpenMultiImportSuccessModalNavigator(IServiceProvider serviceProvider)
        {
            // The ImportObject comes with each navigation, not when the navigator is built, so one
            // navigator can report several import results. The modal is shown on ImportPageState.
            return new ParameterOpenModalNavigator<ImportObject, MultiImportSuccessModalVm, ImportPageState>(serviceProvider.GetRequiredService<ImportPageState>(),
                                                                            (importObject) => ModalVmFactory.CreateMultiImportSuccessModalVm<ImportPageState>(serviceProvider,
                                                                                                                                                                importObject));
        }

        /// <summary>
        /// creates the navigator for the import error modal
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>the import error navigator</returns>
        public static ParameterOpenModalNavigator<ImportObject, MultiImportErrorModalVm, ImportPageState> CreateOpenMultiImportErrorModalNavigator(IServiceProvider serviceProvider)
        {
            // Built the same way as the success navigator, on the same ImportPageState, so only
            // one of the two modals can be the current modal of that state.
            return new ParameterOpenModalNavigator<ImportObject, MultiImportErrorModalVm, ImportPageState>(serviceProvider.GetRequiredService<ImportPageState>(),
                                                                            (importObject) => ModalVmFactory.CreateMultiImportErrorModalVm<ImportPageState>(serviceProvider,
                                                                                                                                                                    importObject));
        }

        /// <summary>
        /// creates the navigator for the prevent DNS leaks warning modal
        /// </summary>
        /// <typeparam name="TStateBase">the state the navigator uses to update the state</typeparam>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>the navigator for the prevent DNS leaks warning modal</returns>
        public static OpenModalNavigator<PreventDnsLeaksWarningModalVm, TStateBase> CreatePreventDnsLeaksWarningModalNavigator<TStateBase>(IServiceProvider serviceProvider) where TStateBase : StateBase
        {
            // TStateBase decides which page shows the warning. The administration tab uses
            // SettingsPageState.
            return new OpenModalNavigator<PreventDnsLeaksWarningModalVm, TStateBase>(serviceProvider.GetRequiredService<TStateBase>(),
                                                                                        () => ModalVmFactory.CreatePreventDnsLeaksWarningModalVm<TStateBase>(serviceProvider));
        }

        /// <summary>
        /// creates the navigator for the connections collection
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>connections collection navigator</returns>
        public static ConnectionsContentNavigator<ConnectionsScrollViewerControlVm> CreateConnectionsCollectionNavigator(IServiceProvider serviceProvider)
        {
            // Replaces the connections content on HomePageState. The control view model is built
            // on each navigation.
            return new ConnectionsContentNavigator<ConnectionsScrollViewerControlVm>(serviceProvider.GetRequiredService<HomePageState>(),
                                                                                    () => HomePageVmFactory.CreateConnectionsScrollViewerControlVm(serviceProvider));
        }

        /// <summary>
        /// creates the navigator for the selected connection
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>selcted connection navigator</returns>
        public static SelectedConnectionNavigator<SelectedConnectionVm> CreateSelectedConnectionNavigator(IServiceProvider serviceProvider)
        {
            // Also bound to HomePageState. The selected connection view model is built on each
            // navigation.
            return new SelectedConnectionNavigator<SelectedConnectionVm>(serviceProvider.GetRequiredService<HomePageState>(),
                                                                                    () => HomePageVmFactory.CreateSelectedConnectionVm(serviceProvider));
        }

        /// <summary>
        /// creates the navigator for the credentials dialog
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>credentials dialog navigator</returns>
        public static ParameterOpenModalNavigator<ConnectionObject, CredentialsDialogModalVm, HomePageState> CreateCredentialsDialogModalNavigator(IServiceProvider serviceProvider)
        {
            // The lambda parameter is named like its type, ConnectionObject. It holds the
            // connection passed to this navigation, not the type.
            return new ParameterOpenModalNavigator<ConnectionObject, CredentialsDialogModalVm, HomePageState>(serviceProvider.GetRequiredService<HomePageState>(),
                (ConnectionObject) => ModalVmFactory.CreateCredentialsDialogModalVm(serviceProvider, ConnectionObject));
        }

        /// <summary>
        /// creates the navigator for the edit credential modal
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>edit credential modal navigator</returns>
        public static ParameterOpenModalNavigator<ConnectionObject, EditCredentialModalVm, HomePageState> CreateEditCredentialModalNavigator(IServiceProvider serviceProvider)
        {
            // The connection comes with each navigation, so one navigator serves every connection
            // on the home page.
            return new ParameterOpenModalNavigator<ConnectionObject, EditCredentialModalVm, HomePageState>(serviceProvider.GetRequiredService<HomePageState>(),
                (ConnectionObject) => ModalVmFactory.CreateEditCredentialModalVm(serviceProvider, ConnectionObject));
        }


        /// <summary>
        /// creates the navigator for the edit name modal
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>edit name modal navigator</returns>
        public static ParameterOpenModalNavigator<ConnectionObject, RenameConnectionModalVm, HomePageState> CreateEditConnectionNameModalNavigator(IServiceProvider serviceProvider)
        {
            // Same pattern as the credential modals: HomePageState, plus the connection passed in
            // at navigation time.
            return new ParameterOpenModalNavigator<ConnectionObject, RenameConnectionModalVm, HomePageState>(serviceProvider.GetRequiredService<HomePageState>(),
                (ConnectionObject) => ModalVmFactory.CreateEditConnectionNameModalVm(serviceProvider, ConnectionObject));
        }

        /// <summary>
        /// creates the navigator for the connections details
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>connections details navigator</returns>
        public static ConnectionContextMenuNavigator<ConnectionObject, ConnectionDetailsControlVm> CreateConnectionsDetailsNavigator(IServiceProvider serviceProvider)
        {
            // This is a content navigator, not a modal. The details control is rebuilt for the
            // connection given on each navigation.
            return new ConnectionContextMenuNavigator<ConnectionObject, ConnectionDetailsControlVm>(serviceProvider.GetRequiredService<HomePageState>(),
                                                                                                (ConnectionObject) => HomePageVmFactory.CreateConnectionDetailsControlVm(serviceProvider, ConnectionObject));
        }

        /// <summary>
        /// created the navigator for the exclude SSIDs modal
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>exclude SSIDs modal navigator</returns>
        public static ParameterOpenModalNavigator<ConnectionObject, ExcludeSSIDModalControlVm, HomePageState> CreateExcludeSSIDModalNavigator(IServiceProvider serviceProvider)
        {
            // Built the same way as the exclude IPs navigator below. Only the view model the
            // factory returns differs.
            return new ParameterOpenModalNavigator<ConnectionObject, ExcludeSSIDModalControlVm, HomePageState>(serviceProvider.GetRequiredService<HomePageState>(),
                                                                                                    (conntectionObject) => ModalVmFactory.CreateExcludeSSIDModalControlVm(serviceProvider,
                                                                                                                                                                        conntectionObject));
        }

        /// <summary>
        /// created the navigator for the exclude IPs modal
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>exclude IPs modal navigator</returns>
        public static ParameterOpenModalNavigator<ConnectionObject, ExcludeIPsModalControlVm, HomePageState> CreateExcludeIPsModalNavigator(IServiceProvider serviceProvider)
        {
            // Opens on HomePageState with the connection passed at navigation time.
            return new ParameterOpenModalNavigator<ConnectionObject, ExcludeIPsModalControlVm, HomePageState>(serviceProvider.GetRequiredService<HomePageState>(),
                                                                                                    (conntectionObject) => ModalVmFactory.CreateExcludeIPsModalControlVm(serviceProvider,
                                                                                                                                                                        conntectionObject));
        }

        /// <summary>
        /// creates the navigator for the confirm location modal
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <param name="vmBase">the calling vmbase</param>
        /// <returns>the navigator for the confirm location modal </returns>
        public static ParameterOpenModalNavigator<ConnectionObject, LocationWarningModalVm, HomePageState> CreateLocationWarningModalNavigator(IServiceProvider serviceProvider, VmBase vmBase)
        {
            // vmBase is captured when the navigator is built. Every modal it opens receives that
            // same caller, whichever connection is passed later.
            return new ParameterOpenModalNavigator<ConnectionObject, LocationWarningModalVm, HomePageState>(serviceProvider.GetRequiredService<HomePageState>(),
                                                                                                    (conntectionObject) => ModalVmFactory.CreateLocationWarningModalVm(serviceProvider,
                                                                                                                                                                        conntectionObject, vmBase));
        }

        /// <summary>
        /// creates the navigator for the export modal
        /// </summary>
        /// <typeparam name="TStateBase">the state the navigator uses to update the state</typeparam>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>export modal navigator</returns>
        public static INavigator CreateMultiExportModalNavigator<TStateBase>(IServiceProvider serviceProvider) where TStateBase : HomePageState
        {
            // TStateBase is limited to HomePageState or a subclass, so this modal can only open on
            // home page states. The return type is INavigator, so callers cannot reach the
            // concrete modal type.
            return new OpenModalNavigator<MultiExportModalVm, TStateBase>(serviceProvider.GetRequiredService<TStateBase>(),
                                                                            () => ModalVmFactory.CreateMultiExportModalVm<TStateBase>(serviceProvider));
        }

        /// <summary>
        /// creates the navigator for the delete modal
        /// </summary>
        /// <typeparam name="TStateBase">the state the navigator uses to update the state</typeparam>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>delete modal navigator</returns>
        public static INavigator CreateMultiDeleteModalNavigator<TStateBase>(IServiceProvider serviceProvider) where TStateBase : HomePageState
        {
            // Same limit and return type as the export navigator. The view model is built on each
            // opening.
            return new OpenModalNavigator<MultiDeleteModalVm, TStateBase>(serviceProvider.GetRequiredService<TStateBase>(),
                                                                            () => ModalVmFactory.CreateMultiDeleteModalVm<TStateBase>(serviceProvider));
        }

        /// <summary>
        /// creates the undefined credentials modal navigator
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>undefined credentials modal navigator</returns>
        public static ParameterOpenModalToMaxNavigator<ConnectionObject, UndefinedCredentialsModalVm, HomePageState> CreateUndefinedCredentialsModalNavigator(IServiceProvider serviceProvider)
        {
            // Unlike the other parameter modals, this one also gets ApplicationStore. The class
            // name says it opens the modal with the window at maximum size; that is done in the
            // navigator class itself.
            return new ParameterOpenModalToMaxNavigator<ConnectionObject, UndefinedCredentialsModalVm, HomePageState>(serviceProvider.GetRequiredService<ApplicationStore>(),
                                                                                                                    serviceProvider.GetRequiredService<HomePageState>(),
                                                                                                                    (connectionObject) => ModalVmFactory.CreateUndefinedCredentialsModalVm(serviceProvider,
                                                                                                                                                                                connectionObject));
        }

        /// <summary>
        /// creates the navigator for the diagnosis page
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <param name="connectionObject">the connection to diagnose</param>
        /// <returns>the diagnosis page navigator</returns>
        public static MainLayoutNavigator<DiagnosisPageVm> CreateDiagnosisPageNavigator(IServiceProvider serviceProvider, ConnectionObject connectionObject)
        {
            // The connection is captured when the navigator is built, so a new navigator is needed
            // for each connection to diagnose. The rest of the layout matches
            // CreateMainLayoutNavigator.
            return new MainLayoutNavigator<DiagnosisPageVm>(serviceProvider.GetRequiredService<ApplicationStore>(),
                                                        serviceProvider.GetRequiredService<NavigatorState>(),
                                                        () => serviceProvider.GetRequiredService<HeaderControlVm>(),
                                                        () => serviceProvider.GetRequiredService<LeftMenuControlVm>(),
                                                        () => DiganosisVmFactory.CreateDiagnosisPageVm(serviceProvider, connectionObject),
                                                        () => ViewModelFactories.UpdateVmFactory.CreateUpdateAvaliableVm(serviceProvider));
        }

        /// <summary>
        /// creates the navigator for the diagnosis page
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <param name="connectionObject">the connection to diagnose</param>
        /// <returns>the diagnosis page navigator</returns>
        public static MainLayoutNavigator<DiagnosisPageVm> CreatePortableDiagnosisPageNavigator(IServiceProvider serviceProvider, ConnectionObject connectionObject)
        {
            // Same as the diagnosis navigator above, but the page view model comes from the
            // portable factory method.
            return new MainLayoutNavigator<DiagnosisPageVm>(serviceProvider.GetRequiredService<ApplicationStore>(),
                                                        serviceProvider.GetRequiredService<NavigatorState>(),
                                                        () => serviceProvider.GetRequiredService<HeaderControlVm>(),
                                                        () => serviceProvider.GetRequiredService<LeftMenuControlVm>(),
                                                        () => DiganosisVmFactory.CreatePortableDiagnosisPageVm(serviceProvider, connectionObject),
                                                        () => ViewModelFactories.UpdateVmFactory.CreateUpdateAvaliableVm(serviceProvider));
        }

        /// <summary>
        /// creates the navigator for the editor page
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <param name="connectionObject">the connection to edit</param>
        /// <returns>the editor page navigator</returns>
        public static MainLayoutNavigator<EditorPageVm> CreateEditorPageNavigator(IServiceProvider serviceProvider, ConnectionObject connectionObject)
        {
            // The connection to edit is captured when the navigator is built. Navigating again
            // with the same navigator reopens the editor for that same connection.
            return new MainLayoutNavigator<EditorPageVm>(serviceProvider.GetRequiredService<ApplicationStore>(),
                                                        serviceProvider.GetRequiredService<NavigatorState>(),
                                                        () => serviceProvider.GetRequiredService<HeaderControlVm>(),
                                                        () => serviceProvider.GetRequiredService<LeftMenuControlVm>(),
                                                        () => EditorVmFactory.CreateEditorPageVm(serviceProvider, connectionObject),
                                                        () => ViewModelFactories.UpdateVmFactory.CreateUpdateAvaliableVm(serviceProvider));
        }

        /// <summary>
        /// creates the navigator for the import new certificate control
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>the the import new certificate control navigator</returns>
        public static ParameterOpenModalNavigator<ConnectionObject, ImportNewCertificatesControlVm, EditorPageState> CreateImportNewCertificateControlNavigator(IServiceProvider serviceProvider)
        {
            // Bound to EditorPageState, not HomePageState, so this modal only shows on the editor
            // page.
            return new ParameterOpenModalNavigator<ConnectionObject, ImportNewCertificatesControlVm, EditorPageState>(serviceProvider.GetRequiredService<EditorPageState>(),
                (ConnectionObject) => EditorVmFactory.CreateImportNewCertificatesControlVm(serviceProvider, ConnectionObject));
        }

        /// <summary>
        /// creates the navigator for the import new key pair control
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>the the import new key pair control navigator</returns>
        public static ParameterOpenModalNavigator<ConnectionObject, ImportNewKeyPairControlVm, EditorPageState> CreateImportNewKeyPairControlNavigator(IServiceProvider serviceProvider)
        {
            // Also on EditorPageState; the connection comes with each navigation.
            return new ParameterOpenModalNavigator<ConnectionObject, ImportNewKeyPairControlVm, EditorPageState>(serviceProvider.GetRequiredService<EditorPageState>(),
                (ConnectionObject) => EditorVmFactory.CreateImportNewKeyPairControlVm(serviceProvider, ConnectionObject));
        }

        /// <summary>
        /// creates the navigator for the migration layout
        /// </summary>
        /// <param name="serviceProvider">the service of the app</param>
        /// <returns>migration layout navigator</returns>
        public static MigrationLayoutNavigator<TViewModel> CreateMigrationLayoutNavigator<TViewModel>(IServiceProvider serviceProvider) where TViewModel : VmBase
        {
            // This layout takes no ApplicationStore, left menu or update view model. It uses only
            // NavigatorState, the migration header and the page.
            return new MigrationLayoutNavigator<TViewModel>(serviceProvider.GetRequiredService<NavigatorState>(),
                                                            () => serviceProvider.GetRequiredService<MigrationHeaderControlVm>(),
                                                            () => serviceProvider.GetRequiredService<TViewModel>());
        }

        /// <summary>
        /// creates the navigator for the migration tab content
        /// </summary>
        /// <param name="serviceProvider">the service of the app</param>
        /// <returns>migration tab content navigator</returns>
        public static MigrationStepsControlNavigator<TViewModel> CreateMigrationStepNavigator<TViewModel>(IServiceProvider serviceProvider) where TViewModel : VmBase
        {
            // Bound to MigrationStepsControlState, so step changes swap only the step area inside
            // the migration layout.
            return new MigrationStepsControlNavigator<TViewModel>(serviceProvider.GetRequiredService<MigrationStepsControlState>(),
                                                                    () => serviceProvider.GetRequiredService<TViewModel>());
        }

        /// <summary>
        /// creates the infinitly opend modal navigator migration errors
        /// </summary>
        /// <typeparam name="TViewModel">the type of the view model the navigator uses</typeparam>
        /// <typeparam name="TStateBase">the type the navigator uses to update the state</typeparam>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>infinitly opened modal navigator</returns>
        public static OpenModalNavigator<ErrorMessageModalVm, TStateBase> CreateOpenMigrationErrorModalNavigator<TViewModel, TStateBase>(IServiceProvider serviceProvider) where TViewModel : VmBase where TStateBase : StateBase
        {
            // The modal view model comes from ModalCommandFactory, not ModalVmFactory as with the
            // other error modals.
            return new OpenModalNavigator<ErrorMessageModalVm, TStateBase>(serviceProvider.GetRequiredService<TStateBase>(),
                                                                            () => ModalCommandFactory.CreateMigrationErrorMessageModalVm<TViewModel, TStateBase>(serviceProvider));
        }

        /// <summary>
        /// creates the navigator for the tab content
        /// </summary>
        /// <typeparam name="TViewModel">the view model the navigator uses</typeparam>
        /// <typeparam name="TStateBase">the state the navigator uses to update the state</typeparam>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>tab content navigator</returns>
        public static TabContentNavigator<TViewModel, TStateBase> CreateTabNavigator<TViewModel, TStateBase>(IServiceProvider serviceProvider) where TViewModel : VmBase where TStateBase : StateBase
        {
            // A generic tab navigator. TStateBase picks the page whose tab content is replaced.
            return new TabContentNavigator<TViewModel, TStateBase>(serviceProvider.GetRequiredService<TStateBase>(),
                                                                    () => serviceProvider.GetRequiredService<TViewModel>());
        }

        /// <summary>
        /// creates the navigator for the administration tab content
        /// </summary>
        /// <typeparam name="TViewModel">the view model the navigator uses</typeparam>
        /// <typeparam name="TStateBase">the state the navigator uses to update the state</typeparam>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>tab content navigator</returns>
        public static TabContentNavigator<TViewModel, TStateBase> CreateAdministrationTabNavigator<TViewModel, TStateBase>(IServiceProvider serviceProvider) where TViewModel : AdministrationTabControlVm where TStateBase : StateBase
        {
            // The view model is created with new, not resolved, and then cast to TViewModel.
            // Because of this the navigator only works when TViewModel is
            // AdministrationTabControlVm itself. A subclass compiles but throws
            // InvalidCastException on navigation. The DNS leaks warning is wired to
            // SettingsPageState.
            return new TabContentNavigator<TViewModel, TStateBase>(serviceProvider.GetRequiredService<TStateBase>(),
                                                                    () =>
                                                                    (TViewModel)new AdministrationTabControlVm(serviceProvider.GetRequiredService<Core.IAppSettingsHandler>(),
                                                                    serviceProvider.GetRequiredService<ApplicationStore>(),
                                                                    serviceProvider.GetRequiredService<SettingsPageState>(),
                                                                    CreatePreventDnsLeaksWarningModalNavigator<SettingsPageState>(serviceProvider)));
        }

        /// <summary>
        /// creates the navigator for the licenses tab content
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>the navigator for the licenses tab content</returns>
        public static ParameterTabContentNavigator<LicenseTypes, LicenseViewControlVm, InformationPageState> CreateLicenseViewControlVmNavigator(IServiceProvider serviceProvider)
        {
            // The license type comes with each navigation, so one navigator switches between all
            // license views on InformationPageState.
            return new ParameterTabContentNavigator<LicenseTypes, LicenseViewControlVm, InformationPageState>(serviceProvider.GetRequiredService<InformationPageState>(),
                                                                                                    (LicenseTypes) => InformationVmFactory.CreateLicenseViewControlVm(serviceProvider, LicenseTypes));
        }

        /// <summary>
        /// creates the navigator for the eula modal
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>the navigator for the eula modal</returns>
        public static INavigator CreateEulaModalNavigator<TStateBase>(IServiceProvider serviceProvider) where TStateBase : InformationPageState
        {
            // TStateBase is limited to InformationPageState or a subclass.
            return new OpenModalNavigator<EulaModalControlVm, TStateBase>(serviceProvider.GetRequiredService<TStateBase>(),
                                                                            () => ModalVmFactory.CreateEulaModalControlVm(serviceProvider));
        }

        /// <summary>
        /// creates the navigator for the welcome page
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>welcome page navigator</returns>
        public static GuidedPageContentNavigator<WelcomeStepControlVm> CreateWelcomeStepNavigator(IServiceProvider serviceProvider)
        {
            // Replaces the whole guided page content on GuidedPageState. The steps navigators
            // below only change the step area, on GuidedStepsControlState.
            return new GuidedPageContentNavigator<WelcomeStepControlVm>(serviceProvider.GetRequiredService<GuidedPageState>(),
                                                                        () => GuidedVmFactory.CreateWelcomeStepControlVm(serviceProvider));
        }

        /// <summary>
        /// creates the navigator for the guided steps
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>guided steps navigator</returns>
        public static GuidedPageContentNavigator<GuidedStepsControlVm> CreateGuidedStepsControlNavigator(IServiceProvider serviceProvider)
        {
            // Moves the guided page from the welcome step to the step control, which then hosts
            // the individual steps.
            return new GuidedPageContentNavigator<GuidedStepsControlVm>(serviceProvider.GetRequiredService<GuidedPageState>(),
                                                                        () => GuidedVmFactory.CreateGuidedStepsControlVm(serviceProvider));
        }

        /// <summary>
        /// creates the navigator for the general step
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>general step navigator</returns>
        public static GuidedStepsControlNavigator<GeneralStepControlVm> CreateGeneralStepNavigator(IServiceProvider serviceProvider)
        {
            // All step navigators share GuidedStepsControlState, so opening any step replaces the
            // step currently shown.
            return new GuidedStepsControlNavigator<GeneralStepControlVm>(serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                                                                        () => GuidedVmFactory.CreateGeneralStepControlVm(serviceProvider));
        }

        /// <summary>
        /// creates the navigator for the remote hosts step
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>remote hosts step navigator</returns>
        public static GuidedStepsControlNavigator<RemoteHostsStepControlVm> CreateRemoteHostsStepNavigator(IServiceProvider serviceProvider)
        {
            // The SSL VPN remote hosts step. The wg version follows.
            return new GuidedStepsControlNavigator<RemoteHostsStepControlVm>(serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                                                                        () => GuidedVmFactory.CreateRemoteHostsStepControlVm(serviceProvider));
        }

        /// <summary>
        /// creates the navigator for the wg remote hosts step
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>wg remote hosts step navigator</returns>
        public static GuidedStepsControlNavigator<WgRemoteHostsStepControlVm> CreateWgRemoteHostsStepNavigator(IServiceProvider serviceProvider)
        {
            // The wg counterpart of the remote hosts step, on the same step state.
            return new GuidedStepsControlNavigator<WgRemoteHostsStepControlVm>(serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                                                                        () => GuidedVmFactory.CreateWgRemoteHostsStepControlVm(serviceProvider));
        }

        /// <summary>
        /// creates the navigator for the certificates step
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>certificates step navigator</returns>
        public static GuidedStepsControlNavigator<SslVpnCertificatesStepControlVm> CreateSslVpnCertificatesStepNavigator(IServiceProvider serviceProvider)
        {
            // The SSL VPN certificates step.
            return new GuidedStepsControlNavigator<SslVpnCertificatesStepControlVm>(serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                                                                        () => GuidedVmFactory.CreateSslVpnCertificatesStepControlVm(serviceProvider));
        }

        /// <summary>
        /// creates the wg certificates step navigator
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>wg certificates step navigator</returns>
        public static GuidedStepsControlNavigator<WgCertificateStepControlVm> CreateWgCertificatesStepNavigator(IServiceProvider serviceProvider)
        {
            // The wg certificates step.
            return new GuidedStepsControlNavigator<WgCertificateStepControlVm>(serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                                                                        () => GuidedVmFactory.CreateWgCertificatesStepControlVm(serviceProvider));
        }

        /// <summary>
        /// creates the options step navigator
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>options step navigator</returns>
        public static GuidedStepsControlNavigator<WgOptionsStepControlVm> CreateWgOptionsStepNavigator(IServiceProvider serviceProvider)
        {
            // The wg options step.
            return new GuidedStepsControlNavigator<WgOptionsStepControlVm>(serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                                                                        () => GuidedVmFactory.CreateWgOptionsStepControlVm(serviceProvider));
        }

        /// <summary>
        /// creates the ssl vpn options step navigator
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>ssl vpn options step navigator</returns>
        public static GuidedStepsControlNavigator<SslVpnOptionsStepControlVm> CreateSslVpnOptionsStepNavigator(IServiceProvider serviceProvider)
        {
            // The SSL VPN options step.
            return new GuidedStepsControlNavigator<SslVpnOptionsStepControlVm>(serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                                                                        () => GuidedVmFactory.CreateSslVpnOptionsStepControlVm(serviceProvider));
        }

        /// <summary>
        /// creates the ssl vpn summary step navigator
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>ssl vpn summary step navigator</returns>
        public static GuidedStepsControlNavigator<SslVpnSummaryStepControlVm> CreateSslVpnSummaryStepNavigator(IServiceProvider serviceProvider)
        {
            // The SSL VPN summary step.
            return new GuidedStepsControlNavigator<SslVpnSummaryStepControlVm>(serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                                                                        () => GuidedVmFactory.CreateSslVpnSummaryStepControlVm(serviceProvider));
        }

        /// <summary>
        /// creates the wg summary step navigator
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>wg summary step navigator</returns>
        public static GuidedStepsControlNavigator<WgSummaryStepControlVm> CreateWgSummaryStepNavigator(IServiceProvider serviceProvider)
        {
            // The wg summary step.
            return new GuidedStepsControlNavigator<WgSummaryStepControlVm>(serviceProvider.GetRequiredService<GuidedStepsControlState>(),
                                                                        () => GuidedVmFactory.CreateWgSummaryStepControlVm(serviceProvider));
        }

        /// <summary>
        /// creates the navigator for the guided steps server collection modal
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>navigator for the guided steps server collection modal</returns>
        public static OpenModalNavigator<GuidedServerCollectionModalVm, GuidedPageState> CreateGuidedServerCollectionModalNavigator(IServiceProvider serviceProvider, Enumerations.ServerCollectionTypes serverCollectionTypes)
        {
            // serverCollectionTypes is captured when the navigator is built. The modal opens on
            // GuidedPageState, over the whole guided page, not just the step area.
            return new OpenModalNavigator<GuidedServerCollectionModalVm, GuidedPageState>(serviceProvider.GetRequiredService<GuidedPageState>(),
                                                                            () => ModalVmFactory.CreateServerCollectionModalVm(serviceProvider, serverCollectionTypes));
        }

        /// <summary>
        /// creates the navigator for the min to max size
        /// </summary>
        /// <typeparam name="TViewModel">the view model the navigator uses</typeparam>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>the navigator for the min to max size</returns>
        public static MinToMaxSizeNavigator<TViewModel> CreateMinToMaxSizeNavigator<TViewModel>(IServiceProvider serviceProvider) where TViewModel : VmBase
        {
            // Takes the same arguments as the main layout navigator. The size change itself is
            // done in MinToMaxSizeNavigator.
            return new MinToMaxSizeNavigator<TViewModel>(serviceProvider.GetRequiredService<ApplicationStore>(),
                        serviceProvider.GetRequiredService<NavigatorState>(),
                        () => serviceProvider.GetRequiredService<HeaderControlVm>(),
                        () => serviceProvider.GetRequiredService<LeftMenuControlVm>(),
                        () => serviceProvider.GetRequiredService<TViewModel>(),
                        () => ViewModelFactories.UpdateVmFactory.CreateUpdateAvaliableVm(serviceProvider));
        }

        /// <summary>
        /// creates the observer to navigate to the infinity opened error modals 
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>observer to navigator to the infinity opened error modals</returns>
        public static CompositeNavigator CreateTrayIconErrorNavigator(IServiceProvider serviceProvider)
        {
            // First switches to the home page, then opens the open-ended error modal on
            // HomePageState. The modal must come second so the home page exists before the modal
            // is shown on its state.
            return new CompositeNavigator(CreateMainLayoutNavigator<HomePageVm>(serviceProvider),
                                            CreateOpenErrorModalNavigator<HomePageVm, HomePageState>(serviceProvider));
        }

        /// <summary>
        /// creates the create password navigator 
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>navigator to navigate to the create password page</returns>
        public static ParameterOpenModalNavigator<ConnectionObject, PinModalControlVm, HomePageState> CreatePinModalControlNavigator(IServiceProvider serviceProvider, PinCreationTypes pinCreationTypes)
        {
            // pinCreationTypes is captured when the navigator is built. The connection comes with
            // each navigation.
            return new ParameterOpenModalNavigator<ConnectionObject, PinModalControlVm, HomePageState>(serviceProvider.GetRequiredService<HomePageState>(),
                                                                                                    (connectionObject) => ModalVmFactory.CreatePinModalControlVm(serviceProvider,
                                                                                                                                                                        connectionObject,
                                                                                                                                                                        pinCreationTypes));
        }

        /// <summary>
        /// creates the export with pin navigator 
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>the export with pin navigator</returns>
        public static ParameterOpenModalNavigator<ConnectionObject, PinModalControlVm, HomePageState> CreateExportWithPinModalControlNavigator(IServiceProvider serviceProvider, PinCreationTypes pinCreationTypes)
        {
            // Shares the PinModalControlVm type with the other PIN navigators. Only the factory
            // method and the captured pinCreationTypes differ.
            return new ParameterOpenModalNavigator<ConnectionObject, PinModalControlVm, HomePageState>(serviceProvider.GetRequiredService<HomePageState>(),
                                                                                                    (connectionObject) => ModalVmFactory.CreateExportWithPinModalControlVm(serviceProvider,
                                                                                                                                                                        connectionObject, pinCreationTypes));
        }

        /// <summary>
        /// creates the delete pin navigator 
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>navigator to navigate to the enter pin page</returns>
        public static ParameterOpenModalNavigator<ConnectionObject, PinModalControlVm, HomePageState> CreateDeletePinNavigator(IServiceProvider serviceProvider, PinCreationTypes pinCreationTypes)
        {
            // The delete PIN modal, using the same view model type and HomePageState.
            return new ParameterOpenModalNavigator<ConnectionObject, PinModalControlVm, HomePageState>(serviceProvider.GetRequiredService<HomePageState>(),
                                                                                                    (connectionObject) => ModalVmFactory.CreateDeletePinModalControlVm(serviceProvider, connectionObject, pinCreationTypes));
        }

        /// <summary>
        /// creates the navigator for the portable first start layout
        /// </summary>
        /// <typeparam name="TViewModel">the type of the view model the navigator uses</typeparam>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>portable first start layout navigator</returns>
        public static MigrationLayoutNavigator<TViewModel> CreatePortableFirstStartLayoutNavigator<TViewModel>(IServiceProvider serviceProvider) where TViewModel : VmBase
        {
            // Reuses the migration layout and its header for the portable first start. Only the
            // page type differs.
            return new MigrationLayoutNavigator<TViewModel>(serviceProvider.GetRequiredService<NavigatorState>(),
                                                            () => serviceProvider.GetRequiredService<MigrationHeaderControlVm>(),
                                                            () => serviceProvider.GetRequiredService<TViewModel>())
            ;
        }

        /// <summary>
        /// creates the navigator for the portable first start steps
        /// </summary>
        /// <typeparam name="TViewModel">the type of the view model the navigator uses</typeparam>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>portable first start steps navigator</returns>
        public static TabContentNavigator<TViewModel, PortableFirstStartPageState> CreatePortableFirstStartStepsNavigator<TViewModel>(IServiceProvider serviceProvider) where TViewModel : VmBase
        {
            // Step changes of the portable first start are tab content changes on
            // PortableFirstStartPageState.
            return new TabContentNavigator<TViewModel, PortableFirstStartPageState>(serviceProvider.GetRequiredService<PortableFirstStartPageState>(),
                                                                    () => serviceProvider.GetRequiredService<TViewModel>());
        }

        /// <summary>
        /// creates the navigator for the password modal
        /// </summary>
        /// <typeparam name="TStateBase">the type the navigator uses to update the state</typeparam>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>password modal navigator</returns>
        public static OpenModalNavigator<AppPasswordModalVm, TStateBase> CreateOpenPasswordModalNavigator<TStateBase>(IServiceProvider serviceProvider) where TStateBase : StateBase
        {
            // TStateBase picks which page the password modal opens on.
            return new OpenModalNavigator<AppPasswordModalVm, TStateBase>(serviceProvider.GetRequiredService<TStateBase>(),
                                                                            () => ModalVmFactory.CreateAppPasswordModalVm(serviceProvider));
        }

        /// <summary>
        /// creates the navigator for the password created page
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>password created page navigator</returns>
        public static CompositeNavigator CreatePasswordCreatedCompletedNavigator(IServiceProvider serviceProvider)
        {
            // Closes the modal on PortableFirstStartPageState first, then shows the home page.
            // Closing first clears that state's modal before the layout changes.
            return new CompositeNavigator(CreateCloseModalNavigator<PortableFirstStartPageState>(serviceProvider),
                                            CreateMainLayoutNavigator<HomePageVm>(serviceProvider));
        }

        /// <summary>
        /// creates the local connection import modal navigator
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>local connection import modal navigator</returns>
        public static OpenModalNavigator<LocalConnectionImportModalVm, PortableFirstStartPageState> CreateLocalConnectionImportModalNavigator(IServiceProvider serviceProvider)
        {
            // Opens on PortableFirstStartPageState, the same state the password created navigator
            // closes.
            return new OpenModalNavigator<LocalConnectionImportModalVm, PortableFirstStartPageState>(serviceProvider.GetRequiredService<PortableFirstStartPageState>(),
                                                                            () => ModalVmFactory.CreateLocalConnectionImportModalVm(serviceProvider));
        }

        /// <summary>
        /// creates the password submit navigator
        /// </summary>
        /// <param name="serviceProvider">the services of the app</param>
        /// <returns>password submit navigator</returns>
        public static CompositeNavigator CreatePasswordSubmitNavigator(IServiceProvider serviceProvider)
        {
            // Closes the modal on NavigatorState, not a page state, and then shows the home page.
            // The password modal it closes must have been opened on NavigatorState.
            return new CompositeNavigator(CreateCloseModalNavigator<NavigatorState>(serviceProvider),
                                            CreateMainLayoutNavigator<HomePageVm>(serviceProvider));
        }
    }
}
