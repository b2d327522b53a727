/*
 * Carries the client's state as a Newtonsoft.Json payload: the signed-in user and SID, whether a
 * session is active and the client is open, and the nested connection records.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.Connections;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.CloudEvents;
public record ClientOpenDTO : BaseDTO
{
    [JsonProperty("currentUser")]
    public string CurrentUser { get; set; } = string.Empty;

    [JsonProperty("currentSID")]
    public string CurrentSID { get; set; } = string.Empty;

    [JsonProperty("activeSession")]
    public bool ActiveSession { get; set; }

    [JsonProperty("clientOpen")]
    public bool ClientOpen { get; set; }

    /// <summary>
    /// Defaults to an empty sequence, so a payload without this key still gives a non-null
    /// collection to enumerate.
    /// </summary>
    [JsonProperty("connections")]
    public IEnumerable<ConnectionGetDTO> Connections { get; set; } = Enumerable.Empty<ConnectionGetDTO>();
}
