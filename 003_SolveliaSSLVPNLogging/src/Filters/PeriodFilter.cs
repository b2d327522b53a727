/*
 * Filter that pairs an operator string with a long value, zero by default.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Logging.Filters;

public record PeriodFilter : Filter
{
    [JsonProperty("operator")]
    public string Operator { get; set; } = string.Empty;

    [JsonProperty("value")]
    public long Value { get; set; } = 0;
}
