using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs;

public record LogsResponseDTO<TLog> : BaseDTO
{
    [JsonProperty("logs")]
    public IEnumerable<TLog> Logs { get; set; } = Enumerable.Empty<TLog>();
}
