/*
 * Newtonsoft-serialized record whose four properties map to lowercase JSON keys; the "isodate"
 * value is a long that defaults to zero.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Logging.DTOs
{
    public record FormattedLogDTO
    {
        [JsonProperty("source")]
        public string Source { get; set; } = string.Empty;

        [JsonProperty("severity")]
        public string Severity { get; set; } = string.Empty;

        [JsonProperty("isodate")]
        public long IsoDate { get; set; } = 0;

        [JsonProperty("data")]
        public string Data { get; set; } = string.Empty;
    }
}
