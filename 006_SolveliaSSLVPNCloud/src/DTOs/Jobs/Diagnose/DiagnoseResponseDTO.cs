/*
 * Wraps one DiagnoseDTO under the key diagnose, starting as a fresh instance.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.Diagnose;
public record DiagnoseResponseDTO : BaseDTO
{
    [JsonProperty("diagnose")]
    public DiagnoseDTO Diagnose { get; set; } = new();
}
