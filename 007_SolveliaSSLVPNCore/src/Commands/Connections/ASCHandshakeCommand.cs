/*
 * Handles a pipe command whose payload carries a connection id and asks the connection store to
 * run the ASC handshake for it. PipeCommandBase disposes the command afterwards.
 */
using System;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Core.Stores;

namespace Solvelia.SSLVPN.Core.Commands.Connections
{
    internal class ASCHandshakeCommand : PipeCommandBase, IPipeCommand
    {
        private readonly IConnectionStore _connectionStore;

        public ASCHandshakeCommand(IConnectionStore connectionStore)
        {
            _connectionStore = connectionStore;
        }

        protected override async Task ExecuteAsync(PipeCommand pipeCommand)
        {
            // A payload of any other type fails this cast with InvalidCastException.
            var id = ((PipeCommand.Payload<object>)pipeCommand.DataObject).Data.ToString();

            ArgumentNullException.ThrowIfNull(id, nameof(id));

            await _connectionStore.InvokeAscHandshakeAsync(id);
        }
    }
}
