/*
 * Deletes a batch of VPN connections sent over the pipe and drops the deleted ones from the
 * connection store's list. It then replies with how many requested ids were not removed. A payload
 * that does not parse as a remove list gets no reply.
 */
using System;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Managers;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Stores;

namespace Solvelia.SSLVPN.Worker.Commands.Elevated;

[SupportedOSPlatform("Windows")]
internal class MultiDeleteConnectionCommand : BasePipeCommand, IPipeCommand
{
    private readonly AsyncPipeHandler _asyncPipeHandler;
    private readonly IRemoveConnectionsManager _removeConnectionsManager;
    private readonly ConnectionStore _connectionStore;

    public MultiDeleteConnectionCommand(
        AsyncPipeHandler asyncPipeHandler,
        IRemoveConnectionsManager removeConnectionsManager,
        ConnectionStore connectionStore
    )
    {
        _asyncPipeHandler = asyncPipeHandler;
        _removeConnectionsManager = removeConnectionsManager;
        _connectionStore = connectionStore;
    }

    public async Task Execute(PipeCommand pipeCommand)
    {
        var removeList = ReceiveHandler.Handle<RemoveVpnListDTO>(pipeCommand.DataObject.Data);
        // The command is disposed right after its payload is parsed; nothing below reads
        // pipeCommand again.
        pipeCommand.Dispose();

        if (removeList is not null)
        {
            var resultList = await _removeConnectionsManager.DeleteConnections(removeList);
            _connectionStore.GetSystemConnections();

            // Only ids that the manager reports as deleted are dropped from the store's list.
            foreach(var id in resultList.IdsToRemove) 
            {
                _connectionStore.RemoveFromConnectionList(id);
            }

            // Example: 5 ids requested and 3 reported removed gives 2, which is sent as the reply;
            // 0 means the two counts match.
            var notRemoved = removeList.IdsToRemove.Count - resultList.IdsToRemove.Count;

            await _asyncPipeHandler.SendPipeCommandAsync(
                CommandTypes.CMD_MULTI_DELETE_CONNETION,
                PayloadTypes.INT_32,
                notRemoved
            );
        }
    }
}
