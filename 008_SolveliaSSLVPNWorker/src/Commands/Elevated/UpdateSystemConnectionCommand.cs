/*
 * Updates a system connection for an elevated client. The data-transfer command is unpacked into a
 * connection DTO and then disposed, and the DTO is passed to the connection handler.
 */
using System;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Worker.Handler;

namespace Solvelia.SSLVPN.Worker.Commands.Elevated;

[SupportedOSPlatform("Windows")]
internal class UpdateSystemConnectionCommand : BasePipeCommand, IDataCommand
{
    private readonly AsyncPipeHandler _asyncPipeHandler;
    private readonly ConnectionHandler _connectionHandler;

    public UpdateSystemConnectionCommand(
        AsyncPipeHandler asyncPipeHandler,
        ConnectionHandler connectionHandler
    )
    {
        _asyncPipeHandler = asyncPipeHandler;
        _connectionHandler = connectionHandler;
    }

    public override bool CanExecute() => _asyncPipeHandler.ClientIsElevated;

    /// <summary>
    /// The DTO is unpacked before disposal, and disposal runs before the update, so the transfer
    /// command is already disposed even if the update throws.
    /// </summary>
    public async Task Execute(DataTranfereCommand dataTransfereCommand)
    {
        var receivedCommand = DataCommandFactory.CreateReceiveCommand<ConnectionSafeDTO>(
            dataTransfereCommand.Data
        );

        dataTransfereCommand?.Dispose();

        await _connectionHandler.UpdateSysConnection(receivedCommand.DataObject);
    }
}
