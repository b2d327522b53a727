using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.EditorCommandContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Managers;

namespace Solvelia.SSLVPN.Gui.Commands;

/// <summary>
/// Deletes the connections selected in the multi delete modal: the user's own here, the system
/// connections by the service, which reports its failures back through the store.
/// </summary>
internal class MultiDeleteCommand : BaseCommandAsync
{
    private readonly MultiDeleteModalVm _multiDeleteModalVm;
    private readonly IRemoveConnectionsManager _removeConnectionsManager;
    private readonly IConnectionStore _connectionStore;
    private readonly IAsyncPipeHandler _asyncPipeHandler;
    private readonly EditorCommandErrorModalContextWrapper _errorModalContextWrapper;
    private readonly INavigator _closeModalNavigator;

    public MultiDeleteCommand(MultiDeleteModalVm multiDeleteModalVm,
                              IRemoveConnectionsManager removeConnectionsManager,
                              IConnectionStore connectionStore,
                              IAsyncPipeHandler asyncPipeHandler,
                              EditorCommandErrorModalContextWrapper errorModalContextWrapper,
                              INavigator closeModalNavigator,
                              Action<Exception> executingException)
        : base(executingException)
    {
        _multiDeleteModalVm = multiDeleteModalVm;
        _removeConnectionsManager = removeConnectionsManager;
        _connectionStore = connectionStore;
        _asyncPipeHandler = asyncPipeHandler;
        _errorModalContextWrapper = errorModalContextWrapper;
        _closeModalNavigator = closeModalNavigator;
    }

    protected override async Task ExecuteAsync(object? parameter)
    {
        var selected = _multiDeleteModalVm.SelectedConnections.Where(connectionObject => connectionObject.Connection != null).ToList();
        var userIds = selected.Where(connectionObject => !connectionObject.Connection!.IsSystemConnection).Select(connectionObject => connectionObject.Connection!.Id).ToList();
        var systemIds = selected.Where(connectionObject => connectionObject.Connection!.IsSystemConnection).Select(connectionObject => connectionObject.Connection!.Id).ToList();

        var removed = await _removeConnectionsManager.DeleteConnections(new RemoveVpnListDTO { IdsToRemove = userIds });
        var userFailures = userIds.Count - removed.IdsToRemove.Count;

        _closeModalNavigator.Navigate();

        if (systemIds.Count > 0)
        {
            await _connectionStore.WaitForSystemDeletions(userFailures);
            await _asyncPipeHandler.SendPipeCommand(CommandTypes.CMD_MULTI_DELETE_CONNETION, PayloadTypes.REMOVE_VPN_LIST_DTO, new RemoveVpnListDTO { IdsToRemove = systemIds });
            return;
        }

        if (userFailures > 0)
        {
            await _errorModalContextWrapper.HomePageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ErrorCode.CONNHANDLER_MULTI_DELETE.GetErrorString(userFailures));
            _errorModalContextWrapper.ErrorNavigator.Navigate();
        }
    }
}
