/*
 * Filter carrying an operator and a nullable value, which starts as an empty string.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Logging.Filters;

public record FullTextFilter : Filter
{
    [JsonProperty("operator")]
    public string Operator { get; set; } = string.Empty;

    [JsonProperty("value")]
    public string? Value { get; set; } = string.Empty;
}
