using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs;

/// <summary>
/// Message is usually a ResponseErrorType name such as "TIMEOUT".
/// </summary>
public record JobErrorDTO : BaseDTO
{
    [JsonProperty("message")]
    public string Message { get; set; } = string.Empty;
}
