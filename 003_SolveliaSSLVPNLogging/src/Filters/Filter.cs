/*
 * Abstract base record giving every filter subtype its serialized "type" key.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Logging.Filters;

public abstract record Filter
{
    [JsonProperty("type")]
    public string Type { get; set; } = string.Empty;
}
