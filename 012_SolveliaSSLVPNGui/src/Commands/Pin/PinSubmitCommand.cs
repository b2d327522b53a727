using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Pages.Pin;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Commands.Pin;

/// <summary>
/// Checks the typed PIN against the connection's PIN, closes the modal and connects.
/// </summary>
internal class PinSubmitCommand : BasePinCommand
{
    private readonly IConnectionHandler _connectionHandler;
    private readonly HomePageState _homePageState;
    private readonly PinModalControlVm _pinModalControlVm;

    public PinSubmitCommand(IConnectionHandler connectionHandler, HomePageState homePageState, PinModalControlVm pinModalControlVm, Action<Exception> executingException)
        : base(executingException)
    {
        _connectionHandler = connectionHandler;
        _homePageState = homePageState;
        _pinModalControlVm = pinModalControlVm;
    }

    protected override async Task ExecuteAsync(object? parameter)
    {
        var connection = _pinModalControlVm.Connection ?? throw new ArgumentNullException(ErrorCode.CONNECTION_OBJECT_IS_EMPTY.GetErrorString());

        CheckPin(_pinModalControlVm);

        _homePageState.CloseModal();
        await _connectionHandler.ConnectToAsync(connection);
    }
}
