/*
 * Filter with a value string and an optional match; when Match is null, the "match" key is omitted
 * from serialized JSON.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Logging.Filters
{
    public record SourceFilter : Filter
    {
        [JsonProperty("value")]
        public string Value { get; set; } = string.Empty;

        [JsonProperty("match", NullValueHandling = NullValueHandling.Ignore)]
        public string? Match { get; set; } = null;
    }
}
