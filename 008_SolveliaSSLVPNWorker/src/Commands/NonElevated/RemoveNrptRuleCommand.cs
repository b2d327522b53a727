/*
 * Asks NrptRuleHandler to remove or update the NRPT rule for a connection whose name arrives as
 * the pipe payload, and awaits that call.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Worker.Handler;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("Windows")]
    internal class RemoveNrptRuleCommand : BasePipeCommand, IPipeCommand
    {
        NrptRuleHandler _nrptRuleHandler;

        public RemoveNrptRuleCommand(NrptRuleHandler nrptRuleHandler)
        {
            _nrptRuleHandler = nrptRuleHandler;
        }

        public async Task Execute(PipeCommand pipeCommand)
        {
            var connectionName = pipeCommand.DataObject!.Data.ToString()!;
            // An empty name is ignored rather than passed to the handler. A null payload throws
            // NullReferenceException on ToString before this check is reached.
            if(!string.IsNullOrEmpty(connectionName))
            {
                await _nrptRuleHandler.RemoveOrUpdateNrptRule(connectionName);
            }
        }
    }
}
