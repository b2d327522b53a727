using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Pages.Pin;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Commands.Pin;

/// <summary>
/// Stores the typed six digits as the connection's PIN and closes the modal.
/// </summary>
internal class PinCreateCommand : BasePinCommand
{
    private const int PIN_LENGTH = 6;

    private readonly IConnectionHandler _connectionHandler;
    private readonly IConnectionStore _connectionStore;
    private readonly HomePageState _homePageState;
    private readonly PinModalControlVm _pinModalControlVm;

    public PinCreateCommand(IConnectionHandler connectionHandler, IConnectionStore connectionStore, HomePageState homePageState, PinModalControlVm pinModalControlVm, Action<Exception> executingException)
        : base(executingException)
    {
        _connectionHandler = connectionHandler;
        _connectionStore = connectionStore;
        _homePageState = homePageState;
        _pinModalControlVm = pinModalControlVm;
    }

    protected override async Task ExecuteAsync(object? parameter)
    {
        var connection = _pinModalControlVm.Connection ?? throw new ArgumentNullException(ErrorCode.CONNECTION_OBJECT_IS_EMPTY.GetErrorString());

        var pin = GetInputPin(_pinModalControlVm);
        if (pin.Length != PIN_LENGTH)
        {
            pin.Dispose();
            throw new OperationException(ErrorCode.PIN_INVALID_LENGTH);
        }

        pin.MakeReadOnly();
        connection.Pin = pin;

        await _connectionHandler.UpdateConnectionAsync(connection);
        await _connectionStore.UpdateConnectionAsync(connection);
        _homePageState.CloseModal();
    }
}
