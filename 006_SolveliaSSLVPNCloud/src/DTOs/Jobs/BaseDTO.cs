namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs;

/// <summary>
/// Common base of the messages and job bodies exchanged with the cloud.
/// </summary>
public record BaseDTO
{
}
