/*
 * Encoding of a DataTransferCommand's bytes; PipeHandler sends JsonData.
 */
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Enums;

[SupportedOSPlatform("windows")]
public enum DataTypes
{
    RawData = 0,
    JsonData = 1,
}
