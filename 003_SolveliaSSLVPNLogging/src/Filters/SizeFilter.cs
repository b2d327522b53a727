/*
 * Filter that adds one integer value, zero by default, to type.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Logging.Filters
{
    public record SizeFilter : Filter
    {
        [JsonProperty("value")]
        public int Value { get; set; } = 0;
    }
}
