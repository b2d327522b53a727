/*
 * Sends the one-time password typed into the OTP modal for the modal's connection and then closes
 * the modal. ReadOTP joins the input fields, and an empty input becomes 000000. ExecuteAsync
 * treats that value as a cancel request, setting Cancel on the DTO before handing it to the
 * connection handler.
 */
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Pages.OTP;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Commands.OTP
{
    internal class OTPSubmitCommand : BaseCommandAsync
    {
        private readonly IConnectionHandler _connectionHandler;
        private readonly OTPModalControlVm _OTPModalControlVm;
        private readonly HomePageState _homePageState;

        private Connection Connection => _OTPModalControlVm.Connection;

        public OTPSubmitCommand(IConnectionHandler connectionHandler, HomePageState homePageState, OTPModalControlVm OTPModalControlVm, Action<Exception> executingException) : base(executingException)
        {
            _connectionHandler = connectionHandler;
            _homePageState = homePageState;
            _OTPModalControlVm = OTPModalControlVm;
        }

        public string ReadOTP()
        {
            string readData = string.Empty;

            // Fields are joined in order with no separator, so 1, 2, 3, 4, 5 and 6 give 123456.
            foreach (string data in _OTPModalControlVm.OTPInput)
            {
                readData += data;
            }

            // Only a fully empty result is replaced; partly filled input is returned as it is.
            if (readData == string.Empty)
            {
                readData = "000000";
            }

            return readData;
        }

        protected override async Task ExecuteAsync(object parameter)
        {
            // A missing connection throws before anything is sent, so the modal stays open.
            if (Connection == null)
            {
                throw new OperationException(ErrorCode.CONNECTION_OBJECT_IS_EMPTY);
            }

            OTPDTO otpDto = new OTPDTO
            {
                Id = Connection.Id,
                OTPValue = ReadOTP(),
            };

            // The check compares the value itself, so input typed as 000000 is also sent as a
            // cancel.
            if (otpDto.OTPValue == "000000")
            {
                otpDto.Cancel = true;
            }

            await _connectionHandler.SendOTPAsync(otpDto);
            // The modal closes and CanExecuteNext is reset only after SendOTPAsync returns; if the
            // send throws, both stay as they were.
            _homePageState.CloseModal();
            _OTPModalControlVm.CanExecuteNext = true;
        }
    }
}
