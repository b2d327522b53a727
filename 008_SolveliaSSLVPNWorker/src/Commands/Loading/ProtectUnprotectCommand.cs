using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.Extensions;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.Loading
{
    /// <summary>
    /// Adds or removes the service's layer of protection on a DTO the client protected in its own
    /// context (app settings, user connections), and sends the result back with the same command
    /// and payload type. A DTO that can't be unprotected is answered with no data, which the client
    /// counts as failed.
    /// </summary>
    [SupportedOSPlatform("Windows")]
    internal class ProtectUnprotectCommand<TDTO> : LoadCommandBase, ILoadCommand
    {
        private readonly bool _protect;
        private readonly string[] _ignoreProperties;

        /// <param name="protect">True to protect, false to unprotect.</param>
        /// <param name="ignoreProperties">Properties the client stores as they are.</param>
        public ProtectUnprotectCommand(bool protect, params string[] ignoreProperties)
        {
            _protect = protect;
            _ignoreProperties = ignoreProperties;
        }

        public void Execute(DataTransfere.Communication.IProtectionServerPipe protectionServerPipe, object receivedCommand)
        {
            var pipeCommand = (PipeCommand)receivedCommand;
            TDTO? dto = ReceiveHandler.Handle<TDTO>(pipeCommand.DataObject.Data);
            try
            {
                dto?.ProtectUnprotectProperties(_protect, _ignoreProperties);
            }
            catch (Exception)
            {
                dto = default;
            }

            SendAnswer(protectionServerPipe, new PipeCommand(pipeCommand.Command, pipeCommand.Payloadtype, dto!));
        }
    }
}
