/*
 * Delivers a one-time password to a connector. The payload is decoded as OTPDTO and converted with
 * ToOTPDTO. Its value is then passed to the connector that ConnectorService returns for the DTO's
 * Id. Execute completes synchronously.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Worker.BackgroundServices;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("Windows")]
    internal class SetOTPCommand : BasePipeCommand, IDataCommand
    {
        private readonly ConnectorService _connectorService;

        public SetOTPCommand(ConnectorService connectorService)
        {
            _connectorService = connectorService;
        }

        public Task Execute(DataTranfereCommand dataTransfereCommand)
        {
            var dataCommand = DataCommandFactory.CreateReceiveCommand<OTPDTO>(dataTransfereCommand.Data);
            dataTransfereCommand?.Dispose();

            // A null DataObject or conversion result throws InvalidOperationException. Otherwise
            // both the transfer object and the decoded command are disposed before the connector
            // lookup.
            var otpDTO = dataCommand.DataObject?.ToOTPDTO() ?? throw new InvalidOperationException("SetOTPCommand");
            dataCommand?.Dispose();

            // An Id that ConnectorService does not resolve throws InvalidOperationException with a
            // message naming that Id, so the OTP is not silently dropped.
            var connector = _connectorService.GetConnector(otpDTO.Id) ?? throw new InvalidOperationException($"Connector mit ID '{otpDTO.Id}' konnte nicht gefunden werden (Command: SetOTPCommand).");
            connector.SetOTPValue(otpDTO.OTPValue);

            return Task.CompletedTask;
        }
    }
}
