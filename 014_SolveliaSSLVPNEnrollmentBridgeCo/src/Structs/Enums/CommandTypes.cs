/*
 * Kind of a PipeCommand; ConvertCommand sends its only member.
 */
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Enums;

[SupportedOSPlatform("windows")]
public enum CommandTypes
{
    PipeCommand = 0
}
