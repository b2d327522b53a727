/*
 * Produces the delegates behind the editor and home-page context actions: logs navigation, single
 * and bulk export, bulk delete, certificate and key-pair import, and saving edited connection
 * content. Each delegate resolves its services from the IServiceProvider when invoked and returns
 * a new command. The generic methods only fix which page state type the modal navigators use. Bulk
 * actions are split in two: a context multi-select command opens the export or delete modal, and a
 * separate delegate builds the command that takes that modal's view model.
 */
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Commands;
using Solvelia.SSLVPN.Gui.Commands.ContextMenu;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapperFactories;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Pages.Editor;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.Pages.Logging;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Logging.Loggers;
using Microsoft.Extensions.DependencyInjection;
using System;
using Solvelia.SSLVPN.Gui.Commands.Home;
using Solvelia.SSLVPN.Factories;

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories
{
    internal static class EditorCommandFactory
    {
        public static CreateCommand CreateContextNavigateToLogsCommand(IServiceProvider serviceProvider)
        {
            return new(() =>
            {
                // The command gets the application store and LogPageState together with a
                // main-layout navigator for LogsPageVm, all resolved fresh on each invocation.
                return new ContextNavigateToLogsCommand(serviceProvider.GetRequiredService<ApplicationStore>(),
                                                        serviceProvider.GetRequiredService<LogPageState>(),
                                                        NavigatorFactory.CreateMainLayoutNavigator<LogsPageVm>(serviceProvider));
            });
        }

        public static CreateCommand<ConnectionObject> CreateContextExportCommand(IServiceProvider serviceProvider, VmBase vmBase)
        {
            // vmBase is captured when the factory method runs and is shared by every command this
            // delegate creates, while the connection object comes from each invocation.
            return new((connectionObject, exception) =>
                new ContextExportCommand(serviceProvider.GetRequiredService<IConnectionHandler>(),
                                        EditorCommandContextWrapperFactory.CreateEditorCommandContextExportContextWrapper(serviceProvider),
                                        vmBase,
                                        connectionObject,
                                        exception)
            );
        }

        /// <summary>
        /// The constraint limits these bulk actions to HomePageState or its subtypes.
        /// </summary>
        public static CreateCommand<MultiExportModalVm> CreateExportAllCommand<TStateBase>(IServiceProvider serviceProvider)
            where TStateBase : HomePageState
        {
            // HomePageState is resolved by its base type whatever TStateBase is. The type argument
            // only selects the state used by the error modal navigator for HomePageVm.
            return new((multiExportModalVm, executingExcpetion) =>
                new ExportAllCommand(serviceProvider.GetRequiredService<HomePageState>(),
                                    multiExportModalVm,
                                    serviceProvider.GetRequiredService<IConnectionHandler>(),
                                    NavigatorFactory.CreateOpenErrorModalNavigator<HomePageVm,TStateBase>(serviceProvider),
                                    executingExcpetion)
            );
        }

        public static CreateCommand<MultiDeleteModalVm> CreateMultiDeleteCommand<TStateBase>(IServiceProvider serviceProvider)
            where TStateBase : HomePageState
        {
            // A remove-connections manager and an error-modal context wrapper are built anew for
            // each command. TStateBase decides which state the close-modal navigator acts on.
            return new((multiDeleteModalVm, executingExcpetion) =>
                new MultiDeleteCommand(multiDeleteModalVm,
                                        RemoveConnectionManagerFactory.CreateClientRemoveConnectionsManager(serviceProvider),
                                        serviceProvider.GetRequiredService<IConnectionStore>(),
                                        serviceProvider.GetRequiredService<IAsyncPipeHandler>(),
                                        EditorCommandContextWrapperFactory.CreateEditorCommandErrorModalContextWrapper(serviceProvider),
                                        NavigatorFactory.CreateCloseModalNavigator<TStateBase>(serviceProvider),
                                        executingExcpetion)
            );
        }

        public static CreateCommand CreateContextExportAllCommand<TStateBase>(IServiceProvider serviceProvider)
            where TStateBase : HomePageState
        {
            // Uses the same command type as the multi-delete variant below; only the modal
            // navigator differs. Here the multi-export modal is paired with main-layout navigation
            // to HomePageVm.
            return new(() =>
                new ContextMultiSelectCommand(
                    NavigatorFactory.CreateMultiExportModalNavigator<TStateBase>(serviceProvider),
                    NavigatorFactory.CreateMainLayoutNavigator<HomePageVm>(serviceProvider))
            );
        }

        public static CreateCommand CreateContextMultiDeleteCommand<TStateBase>(IServiceProvider serviceProvider)
            where TStateBase : HomePageState
        {
            return new(() =>
                new ContextMultiSelectCommand(
                    NavigatorFactory.CreateMultiDeleteModalNavigator<TStateBase>(serviceProvider),
                    NavigatorFactory.CreateMainLayoutNavigator<HomePageVm>(serviceProvider))
            );
        }

        public static CreateCommand<ConnectionObject> CreateNavigateImportNewCertificatesControlCommand(IServiceProvider serviceProvider)
        {
            // The exception argument is ignored. The connection object is handed to the navigate
            // command together with the import-certificate control navigator.
            return new((connectionObject, exception) => new ParamaterNavigateCommand<ConnectionObject>(connectionObject,
                NavigatorFactory.CreateImportNewCertificateControlNavigator(serviceProvider)));
        }

        public static CreateCommand<ConnectionObject> CreateNavigateKeyPairControlControlCommand(IServiceProvider serviceProvider)
        {
            // Same shape as the certificate variant, but with the key-pair control navigator.
            return new((connectionObject, exception) => new ParamaterNavigateCommand<ConnectionObject>(connectionObject,
                NavigatorFactory.CreateImportNewKeyPairControlNavigator(serviceProvider)));
        }

        public static CreateCommand<SslVpnEditContentControlVm> CreateEditContentSafeCommand(IServiceProvider serviceProvider)
        {
            // Saving edited content combines the client logger, a connection context wrapper and
            // IImportData with the edit control's view model.
            return new((sslVpnEditContentControlVm, exception) =>
                    new ContextEditConnectionCommand(serviceProvider.GetRequiredService<IClientLogger>(),
                                                    EditorCommandContextWrapperFactory.CreateEditorCommandConnectionContextWrapper(serviceProvider),
                                                    serviceProvider.GetRequiredService<IImportData>(),
                                                    sslVpnEditContentControlVm,
                                                    exception)
            );
        }

        public static CreateCommand<ImportNewCertificatesControlVm> CreateImportCertificateCommand(IServiceProvider serviceProvider)
        {
            // Certificate import needs IImportData in addition to the connection store and
            // handler; the key-pair import below does without it.
            return new((importNewCertificatesControlVm, exception) =>
                    new ImportNewCertificateCommand(serviceProvider.GetRequiredService<IConnectionStore>(),
                                                    serviceProvider.GetRequiredService<IImportData>(),
                                                    serviceProvider.GetRequiredService<IConnectionHandler>(),
                                                    importNewCertificatesControlVm,
                                                    exception)
            );
        }

        public static CreateCommand<ImportNewKeyPairControlVm> CreateImportKeyPairCommand(IServiceProvider serviceProvider)
        {
            return new((importNewKeyPairControlVm, exception) => 
                    new ImportNewKeyPairCommand(serviceProvider.GetRequiredService<IConnectionStore>(),
                                                serviceProvider.GetRequiredService<IConnectionHandler>(),
                                                importNewKeyPairControlVm,
                                                exception)
            );
        }
    }
}
