/*
 * Since Filter is abstract, Newtonsoft cannot create the entries itself; FilterConverter governs
 * them.
 */
using Newtonsoft.Json;
using Solvelia.SSLVPN.Logging.Converter;

namespace Solvelia.SSLVPN.Logging.Filters;

public record FilterList
{
    [JsonProperty("filter")]
    [JsonConverter(typeof(FilterConverter))]
    public List<Filter> Filter { get; set; } = new();
}
