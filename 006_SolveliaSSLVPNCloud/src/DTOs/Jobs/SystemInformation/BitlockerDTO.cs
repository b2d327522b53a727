using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.SystemInformation;

public record BitlockerDTO
{
    [JsonProperty("protectionStatus")]
    public string ProtectionStatus { get; set; } = string.Empty;

    [JsonProperty("encryptionMethod")]
    public string EncryptionMethod { get; set; } = string.Empty;

    [JsonProperty("encryptionStatus")]
    public string EncryptionStatus { get; set; } = string.Empty;

    [JsonProperty("lockStatus")]
    public string LockStatus { get; set; } = string.Empty;

    [JsonProperty("encryptionPercentage")]
    public int EncryptionPercentage { get; set; }
}
