using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Enums;

/// <summary>
/// Values are numbered explicitly, so they keep their meaning when new members are added.
/// </summary>
[SupportedOSPlatform("windows")]
public enum PipeStatusEnum
{
    SUCCESS = 0,        // Command was successfully executed, no error
    ERROR = 1,          // Command execution was not successfull
    PENDING = 2,        // Wait for command execution

    CONNECTED = 3,
    DISCONNECTED = 4,
    CONNECTING = 5
}
