using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Pages.Pin;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Commands.Pin;

/// <summary>
/// Removes the connection's PIN once the typed PIN matches it, and closes the modal.
/// </summary>
internal class PinDeleteCommand : BasePinCommand
{
    private readonly IConnectionStore _connectionStore;
    private readonly IConnectionHandler _connectionHandler;
    private readonly HomePageState _homePageState;
    private readonly PinModalControlVm _pinModalControlVm;

    public PinDeleteCommand(IConnectionStore connectionStore, IConnectionHandler connectionHandler, HomePageState homePageState, PinModalControlVm pinModalControlVm, Action<Exception> executingException)
        : base(executingException)
    {
        _connectionStore = connectionStore;
        _connectionHandler = connectionHandler;
        _homePageState = homePageState;
        _pinModalControlVm = pinModalControlVm;
    }

    protected override async Task ExecuteAsync(object? parameter)
    {
        var connection = _pinModalControlVm.Connection ?? throw new ArgumentNullException(ErrorCode.CONNECTION_OBJECT_IS_EMPTY.GetErrorString());

        CheckPin(_pinModalControlVm);

        await _connectionHandler.DeletePinAsync(connection);
        await _connectionStore.UpdateConnectionAsync(connection);
        _homePageState.CloseModal();
    }
}
