using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.Pages.Guided;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories;

/// <summary>
/// Provides factory methods for creating instances of view models used in modal controls.
/// </summary>
static class ModalControlVmFactory
{
    /// <summary>
    /// Creates an instance of <see cref="ExportItemControlVm"/> using the specified connection object and multi-export modal view model.
    /// </summary>
    /// <param name="connectionObject">The connection object to be exported.</param>
    /// <param name="multiExportModalVm">The multi-export modal view model that manages the export process.</param>
    /// <returns>An instance of <see cref="ExportItemControlVm"/> configured with the specified parameters.</returns>
    public static ExportItemControlVm CreateExportItemControlVm(ConnectionObject connectionObject, MultiExportModalVm multiExportModalVm)
    {
        // The item holds the modal it belongs to, so it can report back to the shared export
        // process.
        return new(connectionObject, multiExportModalVm);
    }

    /// <summary>
    /// Creates an instance of <see cref="DeleteItemControlVm"/> using the specified connection object and multi-delete modal view model.
    /// </summary>
    /// <param name="connectionObject">The connection object to be deleted.</param>
    /// <param name="multiExportModalVm">The multi-delete modal view model that manages the delete process.</param>
    /// <returns>An instance of <see cref="DeleteItemControlVm"/> configured with the specified parameters.</returns>
    public static DeleteItemControlVm CreateDeleteItemControlVm(ConnectionObject connectionObject, MultiDeleteModalVm multiExportModalVm)
    {
        // The parameter is named multiExportModalVm, but it is a MultiDeleteModalVm, and the item
        // is tied to the delete modal.
        return new(connectionObject, multiExportModalVm);
    }

    /// <summary>
    /// Creates an instance of <see cref="ExcludedSSIDItemControlVm"/> using the specified SSID and remove command.
    /// </summary>
    /// <param name="ssid">The excluded SSID to be managed.</param>
    /// <param name="removeCommand">The command to remove the excluded SSID.</param>
    /// <returns>An instance of <see cref="ExcludedSSIDItemControlVm"/> configured with the specified parameters.</returns>
    public static ExcludedSSIDItemControlVm CreateExcludedSSIDItemControlVm(string ssid, ICommand removeCommand)
    {
        // The remove command comes from the caller, so one command can be shared by every excluded
        // SSID item. Each item carries its own ssid string.
        return new(ssid, removeCommand);
    }

    /// <summary>
    /// Creates an instance of <see cref="ExcludedIPsItemControlVm"/> using the specified IP address and remove command.
    /// </summary>
    /// <param name="ip">The excluded IP address to be managed.</param>
    /// <param name="removeCommand">The command to remove the excluded IP address.</param>
    /// <returns>An instance of <see cref="ExcludedIPsItemControlVm"/> configured with the specified parameters.</returns>
    public static ExcludedIPsItemControlVm CreateExcludedIPsItemControlVm(string ip, ICommand removeCommand)
    {
        return new(ip, removeCommand);
    }

    /// <summary>
    /// Creates an instance of <see cref="GuidedServerCollectionItemControlVm"/> using the specified remote server and collection type.
    /// </summary>
    /// <param name="serviceProvider">The <see cref="IServiceProvider"/> used to resolve required services.</param>
    /// <param name="remoteServer">The remote server to be managed.</param>
    /// <param name="serverCollectionTypes">The type of server collection.</param>
    /// <returns>An instance of <see cref="GuidedServerCollectionItemControlVm"/> configured with the specified parameters.</returns>
    public static GuidedServerCollectionItemControlVm CreateGuidedServerAddressItemControlVm(
        IServiceProvider serviceProvider,
        RemoteServer remoteServer,
        ServerCollectionTypes serverCollectionTypes)
    {
        // Guided page state and the error navigator both come from the container, and the
        // navigator is typed to GuidedPageVm and GuidedPageState. As a result, failures in a
        // server item surface on the guided page. The remove command is built anew for each item,
        // and the collection type is passed through so one item type can serve each server
        // collection.
        return new(
            serviceProvider.GetRequiredService<GuidedPageState>(),
            remoteServer,
            GuidedCommandFactory.CreateRemoveServerItemCommand(serviceProvider),
            NavigatorFactory.CreateOpenErrorModalNavigator<GuidedPageVm, GuidedPageState>(serviceProvider),
            serverCollectionTypes);
    }
}
