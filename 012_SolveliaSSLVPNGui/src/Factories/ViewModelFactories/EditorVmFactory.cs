/*
 * Builds the editor page view model and its child controls for one ConnectionObject. Each control
 * gets an editor state context wrapper, commands from the command factories and an error modal
 * navigator. Every method takes a connection as well as the provider, so these factories cannot be
 * registered as plain Func<IServiceProvider, T> delegates. They are called with a connection
 * already chosen.
 */
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;
using Solvelia.SSLVPN.Gui.Pages.Editor;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories;

/// <summary>
/// Factory class providing methods to create various ViewModels for the editor page.
/// This allows dependency injection of services and states into the ViewModels.
/// </summary>
internal static class EditorVmFactory
{
    #region Public Methods

    /// <summary>
    /// Pairs the key pair import command with the editor close-modal command. Errors open through a
    /// navigator typed on EditorPageVm and EditorPageState.
    /// </summary>
    public static ImportNewKeyPairControlVm CreateImportNewKeyPairControlVm(IServiceProvider serviceProvider, ConnectionObject connectionObject)
    {
        return new ImportNewKeyPairControlVm(EditorContextWrapperFactory.CreateEditorStateContextWrapper(serviceProvider, connectionObject),
                                             EditorCommandFactory.CreateImportKeyPairCommand(serviceProvider),
                                             ModalCommandFactory.CreateCloseModalCommand<EditorPageState>(serviceProvider),
                                             NavigatorFactory.CreateOpenErrorModalNavigator<EditorPageVm, EditorPageState>(serviceProvider));
    }

    public static ImportNewCertificatesControlVm CreateImportNewCertificatesControlVm(IServiceProvider serviceProvider, ConnectionObject connectionObject)
    {
        // The file dialog command is the only dependency here built without the provider.
        return new ImportNewCertificatesControlVm(EditorContextWrapperFactory.CreateEditorStateContextWrapper(serviceProvider, connectionObject),
                                                  FileCommandFactory.CreateOpenFileDialogCommand(),
                                                  EditorCommandFactory.CreateImportCertificateCommand(serviceProvider),
                                                  ModalCommandFactory.CreateCloseModalCommand<EditorPageState>(serviceProvider),
                                                  NavigatorFactory.CreateOpenErrorModalNavigator<EditorPageVm, EditorPageState>(serviceProvider));
    }

    public static SslVpnEditContentControlVm CreateSslVpnEditContentControl(IServiceProvider serviceProvider, ConnectionObject connectionObject)
    {
        // Takes the connection store straight from the container, together with a navigation
        // context wrapper that the import controls above do not receive.
        return new SslVpnEditContentControlVm(serviceProvider.GetRequiredService<IConnectionStore>(),
                                              EditorContextWrapperFactory.CreateEditorStateContextWrapper(serviceProvider, connectionObject),
                                              EditorCommandFactory.CreateEditContentSafeCommand(serviceProvider),
                                              EditorContextWrapperFactory.CreateEditorNavigationContextWrapper(serviceProvider),
                                              NavigatorFactory.CreateOpenErrorModalNavigator<HomePageVm, EditorPageState>(serviceProvider));
    }

    public static EditorPageVm CreateEditorPageVm(IServiceProvider serviceProvider, ConnectionObject connectionObject)
    {
        // The content control is not built here. The lambda captures serviceProvider and builds a
        // new SslVpnEditContentControlVm each time EditorPageVm invokes it, for whatever
        // connection it passes, which need not be connectionObject.
        return new EditorPageVm(EditorContextWrapperFactory.CreateEditorStateContextWrapper(serviceProvider, connectionObject),
                                connection => CreateSslVpnEditContentControl(serviceProvider, connection),
                                DiagnosisCommandFactory.CreateNavigateHomePageCommand(serviceProvider));
    }
    #endregion Public Methods
}
