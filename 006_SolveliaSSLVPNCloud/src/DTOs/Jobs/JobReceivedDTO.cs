using Newtonsoft.Json;
using Solvelia.SSLVPN.Cloud.Enumerations;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs;

/// <summary>
/// A job fetched from the cloud. Type, module and command arrive as the lowercase enum member
/// names; a text no member has reads as unknown.
/// </summary>
public record JobReceivedDTO : BaseDTO
{
    [JsonProperty("id")]
    public string Id { get; set; } = string.Empty;

    [JsonProperty("type")]
    public string Type { get; set; } = string.Empty;

    [JsonProperty("module")]
    public string Module { get; set; } = string.Empty;

    [JsonProperty("command")]
    public string Command { get; set; } = string.Empty;

    [JsonProperty("payload")]
    public JobPayloadDTO Payload { get; set; } = new();

    public JobType GetJobType() => Enum.TryParse(Type, out JobType jobType) ? jobType : JobType.unknown;

    public JobModuleType GetModule() => Enum.TryParse(Module, out JobModuleType module) ? module : JobModuleType.unknown;

    public JobCommandType GetCommand() => Enum.TryParse(Command, out JobCommandType command) ? command : JobCommandType.unknown;

    /// <summary>
    /// For example "action.connections.start".
    /// </summary>
    public string GetCommandString() => $"{Type}.{Module}.{Command}";
}
