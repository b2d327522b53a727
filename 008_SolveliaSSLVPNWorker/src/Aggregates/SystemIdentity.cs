using Solvelia.SSLVPN.Models.System;

namespace Solvelia.SSLVPN.Worker.Aggregates;

/// <summary>
/// The values that identify the machine; their checksum tells when the hardware or system changed.
/// </summary>
internal class SystemIdentity
{
    public string MachineName { get; set; } = string.Empty;
    public string HardwareSerial { get; set; } = string.Empty;
    public string OsArchitecture { get; set; } = string.Empty;
    public Os OsInformations { get; set; } = new();
}
