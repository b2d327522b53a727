/*
 * Payload kind of a PipeCommand; ConvertCommand sends Bytes, its only member.
 */
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Enums;

[SupportedOSPlatform("windows")]
public enum PayloadTypes
{
    Bytes = 0
}
