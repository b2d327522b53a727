using Newtonsoft.Json;
using Solvelia.SSLVPN.Cloud.Enumerations;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs;

/// <summary>
/// An event the client sends over the websocket; the sub type goes as its number.
/// </summary>
public record SendNotifyEventDTO<TData> : BaseDTO
{
    [JsonProperty("subType")]
    public EventSubTypes SubType { get; set; }

    [JsonProperty("data")]
    public TData Data { get; set; }

    public SendNotifyEventDTO(EventSubTypes subType, TData data)
    {
        SubType = subType;
        Data = data;
    }
}
