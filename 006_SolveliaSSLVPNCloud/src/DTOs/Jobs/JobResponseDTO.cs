using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs;

/// <summary>
/// The result of a job, posted back under the job's id; Status is an HTTP status number (see
/// JobErrorCodes).
/// </summary>
public record JobResponseDTO<TData> : BaseDTO
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("status")]
    public int Status { get; set; }

    [JsonProperty("data")]
    public TData Data { get; set; }

    public JobResponseDTO(JobReceivedDTO jobReceivedDTO, TData data)
    {
        Id = jobReceivedDTO.Id;
        Data = data;
    }
}
