using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Enums;

[SupportedOSPlatform("windows")]
public enum CommandStatusEnum
{
    SUCCESS = 0,        // Command was successfully executed, no error
    FAILED = 1,         // Command execution was not successfull

    /// <summary>
    /// SEND, WAIT and UNVALID are not used by the reply handling; only SUCCESS and FAILED are.
    /// </summary>
    SEND = 2,
    WAIT = 3,
    UNVALID = 4,
}
