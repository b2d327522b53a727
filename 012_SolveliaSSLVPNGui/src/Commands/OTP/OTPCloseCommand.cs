/*
 * Cancels an open one-time-password prompt for the connection shown in the OTP modal. The command
 * sends a cancel request to the connection handler, then closes the home page modal and re-enables
 * the modal's next action.
 */
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Pages.OTP;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Commands.OTP;

internal class OTPCloseCommand : BaseCommandAsync
{
    private readonly IConnectionHandler _connectionHandler;
    private readonly HomePageState _homePageState;
    private readonly OTPModalControlVm _OTPModalControlVm;
    /// <summary>
    /// This is read through the view model on each access, so it always gives the connection the
    /// modal holds when the command runs.
    /// </summary>
    private Connection Connection => _OTPModalControlVm.Connection;

    public OTPCloseCommand(IConnectionHandler connectionHandler,
        HomePageState homePageState,
        OTPModalControlVm viewModel,
        Action<Exception> executingException) : base(executingException)
    {
        _connectionHandler = connectionHandler;
        _homePageState = homePageState;
        _OTPModalControlVm = viewModel;
    }

    protected override async Task ExecuteAsync(object parameter)
    {
        // Without a connection there is no Id to send, so execution stops before anything is sent
        // or the modal is closed.
        if (Connection == null)
        {
            throw new OperationException(ErrorCode.CONNECTION_OBJECT_IS_EMPTY);
        }

        var otpDto = new DTOs.OTPDTO
        {
            Id = Connection.Id,
            OTPValue = "000000",
            Cancel = true
        };

        // The modal is closed and CanExecuteNext reset only after this send completes, so if it
        // throws, the modal stays open.
        await _connectionHandler.SendOTPAsync(otpDto);        
        _homePageState.CloseModal();
        _OTPModalControlVm.CanExecuteNext = true;
    }
}
