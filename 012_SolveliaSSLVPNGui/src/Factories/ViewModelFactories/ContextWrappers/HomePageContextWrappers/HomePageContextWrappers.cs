/*
 * Holders that bundle the Home page's dependencies: commands for the selected connection, the
 * context-menu commands, the current selection, the page state with an error-modal navigator, and
 * the connection and application stores. Each class only assigns its constructor arguments to
 * public, writable fields and checks none of them, so a missing dependency surfaces only when a
 * consumer dereferences the field.
 */
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.HomePageContextWrappers;

/// <summary>
/// All four commands take a SelectedConnectionVm, so collapse and expand are built with the same
/// argument type as connect and disconnect.
/// </summary>
internal class HomePageCommandContextWrapper
{
    public CreateCommand<SelectedConnectionVm> ConnectCommand;
    public CreateCommand<SelectedConnectionVm> DisconnectCommand;
    public CreateCommand<SelectedConnectionVm> CollapseCommand;
    public CreateCommand<SelectedConnectionVm> ExpandCommand;

    public HomePageCommandContextWrapper(CreateCommand<SelectedConnectionVm> connectCommand, CreateCommand<SelectedConnectionVm> disconnectCommand, CreateCommand<SelectedConnectionVm> collapseCommand, CreateCommand<SelectedConnectionVm> expandCommand)
    {
        ConnectCommand = connectCommand;
        DisconnectCommand = disconnectCommand;
        CollapseCommand = collapseCommand;
        ExpandCommand = expandCommand;
    }
}
/// <summary>
/// Seventeen command values in three shapes: nine take a VmBase and a ConnectionObject, five take
/// only a ConnectionObject, and three take nothing (log page navigation, export all and multi
/// delete).
/// </summary>
internal class HomePageContextMenuCommandContextWrapper
{
    public CreateCommand<VmBase, ConnectionObject> ConnectCommand;
    public CreateCommand<VmBase, ConnectionObject> DisconnectCommand;
    public CreateCommand<VmBase, ConnectionObject> EditCredentialsCommand;
    public CreateCommand<VmBase, ConnectionObject> DeleteCredentialsCommand;
    public CreateCommand<VmBase, ConnectionObject> ShowDetailsCommand;
    public CreateCommand<VmBase, ConnectionObject> DeleteCommand;
    public CreateCommand<ConnectionObject> NavigateDiagnosisCommand;
    public CreateCommand<ConnectionObject> NavigateEditCommand;
    public CreateCommand LogPageNavigatorCommand;
    public CreateCommand<ConnectionObject> ExportCommand;
    public CreateCommand<ConnectionObject> ExcludeSsidCommand;
    public CreateCommand<ConnectionObject> ExcludeIPsCommand;
    public CreateCommand<VmBase, ConnectionObject> AddPinCommand;
    public CreateCommand<VmBase, ConnectionObject> DeletePinCommand;
    public CreateCommand<VmBase, ConnectionObject> EditConnectionNameCommand;
    public CreateCommand ExportAllCommand;
    public CreateCommand MultiDeleteCommand;

    /// <summary>
    /// Callers fill all seventeen parameters by position; nine share one type and five share
    /// another, so two swapped arguments of the same shape still compile yet wire the wrong menu
    /// entry. contextExcludeSSIDCommand is stored as ExcludeSsidCommand and logPageNavigatorCommand
    /// keeps its name without the context prefix.
    /// </summary>
    public HomePageContextMenuCommandContextWrapper(CreateCommand<VmBase, ConnectionObject> contextConnectCommand, CreateCommand<VmBase, ConnectionObject> contextDisconnectCommand, CreateCommand<VmBase, ConnectionObject> contextEditCredentialsCommand, CreateCommand<VmBase, ConnectionObject> contextDeleteCredentialsCommand, CreateCommand<VmBase, ConnectionObject> contextShowDetailsCommand, CreateCommand<VmBase, ConnectionObject> contextDeleteCommand, CreateCommand<ConnectionObject> contextNavigateDiagnosisCommand, CreateCommand<ConnectionObject> contextNavigateEditCommand, CreateCommand logPageNavigatorCommand, CreateCommand<ConnectionObject> contextExportCommand, CreateCommand<ConnectionObject> contextExcludeSSIDCommand, CreateCommand<ConnectionObject> contextExcludeIPsCommand, CreateCommand<VmBase, ConnectionObject> contextAddPinCommand, CreateCommand<VmBase, ConnectionObject> contextDeletePinCommand, CreateCommand<VmBase, ConnectionObject> contextEditConnectionNameCommand, CreateCommand contextExportAllCommand, CreateCommand contextMultiDeleteCommand)
    {
        ConnectCommand = contextConnectCommand;
        DisconnectCommand = contextDisconnectCommand;
        EditCredentialsCommand = contextEditCredentialsCommand;
        DeleteCredentialsCommand = contextDeleteCredentialsCommand;
        ShowDetailsCommand = contextShowDetailsCommand;
        DeleteCommand = contextDeleteCommand;
        NavigateDiagnosisCommand = contextNavigateDiagnosisCommand;
        NavigateEditCommand = contextNavigateEditCommand;
        LogPageNavigatorCommand = logPageNavigatorCommand;
        ExportCommand = contextExportCommand;
        ExcludeSsidCommand = contextExcludeSSIDCommand;
        ExcludeIPsCommand = contextExcludeIPsCommand;
        AddPinCommand = contextAddPinCommand;
        DeletePinCommand = contextDeletePinCommand;
        EditConnectionNameCommand = contextEditConnectionNameCommand;
        ExportAllCommand = contextExportAllCommand;
        MultiDeleteCommand = contextMultiDeleteCommand;
    }
}

/// <summary>
/// Keeps a connection and a view model side by side for the selected entry; nothing here checks
/// that the two refer to the same connection.
/// </summary>
internal class HomePageSelectedContextWrapper
{
    public ConnectionObject ConnectionObject;
    public VmBase VmBase;

    public HomePageSelectedContextWrapper(ConnectionObject connectionObject, VmBase vmBase)
    {
        ConnectionObject = connectionObject;
        VmBase = vmBase;
    }
}

internal class HomePageStateContextWrapper
{
    public HomePageState HomePageState;
    /// <summary>
    /// Navigator for opening the error modal, the same role as in the Guided state wrapper.
    /// </summary>
    public INavigator OpenErrorModalNavigator;

    public HomePageStateContextWrapper(HomePageState homePageState, INavigator openErrorModalNavigator)
    {
        HomePageState = homePageState;
        OpenErrorModalNavigator = openErrorModalNavigator;
    }
}

/// <summary>
/// Same store pair as MainWindowStoreContextWrapper, but internal and exposed as fields instead of
/// properties.
/// </summary>
internal class HomePageStoreContextWrapper
{
    public IConnectionStore ConnectionStore;
    public ApplicationStore ApplicationStore;

    public HomePageStoreContextWrapper(IConnectionStore connectionStore, ApplicationStore applicationStore)
    {
        ConnectionStore = connectionStore;
        ApplicationStore = applicationStore;
    }
}
