/*
 * Reads a JSON payload from the pipe message, deserializes it into an NRPT connection object and
 * hands that to the rule handler to add or update the rule.
 */
using Newtonsoft.Json;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Models.Nrpt;
using Solvelia.SSLVPN.Worker.Handler;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("Windows")]
    internal class AddNrptRuleCommand : BasePipeCommand, IPipeCommand
    {
        private NrptRuleHandler _nrptRuleHandler;

        public AddNrptRuleCommand(NrptRuleHandler nrptRuleHandler)
        {
            _nrptRuleHandler = nrptRuleHandler;
        }

        public async Task Execute(PipeCommand pipeCommand)
        {
            var dataString = pipeCommand.DataObject.Data.ToString();
            // An empty or null payload text is ignored without an error.
            if (string.IsNullOrEmpty(dataString))
            {
                return;
            }

            var nrptConnectionObject = JsonConvert.DeserializeObject<NrptConnectionObject>(dataString);
            // A payload of the JSON literal null deserializes to null and is skipped as well.
            if (nrptConnectionObject is not null)
            {
                await _nrptRuleHandler.AddOrUpdateNrptRule(nrptConnectionObject);
            }
        }
    }
}
