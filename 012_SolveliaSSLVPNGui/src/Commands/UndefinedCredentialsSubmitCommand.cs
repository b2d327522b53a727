using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommanContextWrappers;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommandContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Commands;

/// <summary>
/// Answers the undefined credentials modal: either button stores the connection as one whose
/// credential state is defined (version "1.0"), so the modal is not asked again, and closes it;
/// the submit button also reports the saved connection.
/// </summary>
internal class UndefinedCredentialsSubmitCommand : BaseCommandAsync
{
    private const string DEFINED_CREDENTIALS_VERSION = "1.0";

    private readonly IConnectionStore _connectionStore;
    private readonly IConnectionHandler _connectionHandler;
    private readonly HomePageState _homePageState;
    private readonly UndefinedCredentialsModalVm _undefinedCredentialsModalVm;
    private readonly INavigator _openSuccessModalNavigator;
    private readonly bool _isCancel;

    public UndefinedCredentialsSubmitCommand(HomePageCommandConnetionContextWrapper homePageCommandConnetionContextWrapper,
                                             HomePageCommandUndefinedCredentialsContextWrapper undefinedCredentialsContextWrapper)
        : base(undefinedCredentialsContextWrapper.ExecutingException)
    {
        _connectionStore = homePageCommandConnetionContextWrapper.ConnectionStore;
        _connectionHandler = homePageCommandConnetionContextWrapper.ConnectionHandler;
        _homePageState = undefinedCredentialsContextWrapper.HomePageState;
        _undefinedCredentialsModalVm = undefinedCredentialsContextWrapper.ModalVm;
        _openSuccessModalNavigator = undefinedCredentialsContextWrapper.OpenSuccessModalNavigator;
        _isCancel = undefinedCredentialsContextWrapper.IsCancel;
    }

    protected override async Task ExecuteAsync(object? parameter)
    {
        var connectionObject = _undefinedCredentialsModalVm.ConnectionObject;
        if (connectionObject?.Connection == null)
        {
            throw new ArgumentException(ErrorCode.CONNECTION_OBJECT_IS_EMPTY.GetErrorString());
        }

        Connection connection = new(connectionObject.Connection)
        {
            Version = DEFINED_CREDENTIALS_VERSION
        };

        await _connectionHandler.UpdateConnectionAsync(connection);
        await _connectionStore.UpdateConnectionAsync(connection);

        _homePageState.CloseModal();

        if (!_isCancel)
        {
            await _homePageState.SetErrorAsync(ErrorTypes.ERROR_SUCCESS, ErrorCode.CONNECTION_EDIT_SUCCESS.GetErrorString(connection.Name));
            _openSuccessModalNavigator.Navigate();
        }
    }
}
