/*
 * Holds NRPT state as settable, string-keyed dictionaries plus a CreatedNrptState, with no logic
 * of its own; callers keep the entries consistent.
 */
using Solvelia.SSLVPN.Models.Nrpt;

namespace Solvelia.SSLVPN.Worker.Stores;

internal class NrptRuleStore
{
    internal Dictionary<string, NrptConnectionObject> NrptConnections { get; set; } = [];

    internal Dictionary<string, NrptRule> EditedNrptRules { get; set; } = [];

    internal Dictionary<string, NrptRule> PreExistingNrptRules { get; set; } = [];

    internal Dictionary<string, List<string>> AddedIps { get; set; } = [];

    internal CreatedNrptState State { get; set; } = new CreatedNrptState();
}
