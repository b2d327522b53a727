/*
 * Describes one connection in JSON: its id, name, state text, flags, last-connect and
 * last-state-change times as 64-bit numbers, and the last error message.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.Connections;
public record ConnectionGetDTO : BaseDTO
{
    [JsonProperty("id")]
    public string Id { get; set; } = string.Empty;

    [JsonProperty("name")]
    public string Name { get; set; } = string.Empty;

    [JsonProperty("currentState")]
    public string CurrentState { get; set; } = string.Empty;

    /// <summary>
    /// Starts empty rather than null, so callers can enumerate flags without a null check when the
    /// key is absent.
    /// </summary>
    [JsonProperty("flags")]
    public IEnumerable<string> Flags { get; set; } = Enumerable.Empty<string>();

    [JsonProperty("lastConnect")]
    public long LastConnect { get; set; }

    [JsonProperty("lastStateChange")]
    public long LastStateChange { get; set; }

    [JsonProperty("lastErrorText")]
    public string LastErrorText { get; set; } = string.Empty;
}
