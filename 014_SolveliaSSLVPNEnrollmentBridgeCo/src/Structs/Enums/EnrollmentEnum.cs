/*
 * Status in EnrollmentArgs; PipeHandler needs SUCCEED plus ErrorCodeEnum.SUCCESS.
 */
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Enums;

[SupportedOSPlatform("windows")]
public enum EnrollmentEnum
{
    SUCCEED = 0,
    FAILED = 1,
}
