using Solvelia.SSLVPN.Cloud.DTOs.Jobs.SystemInformation;
using Solvelia.SSLVPN.Models.System;

namespace Solvelia.SSLVPN.Worker.Aggregates;

/// <summary>
/// What the service knows about the machine, its user and the client; filled by the
/// SystemInformationProvider and sent to the cloud.
/// </summary>
internal class SystemContext
{
    private DateTime _serviceStart = DateTime.Now;
    private DateTime? _clientStart;

    internal SystemIdentity Identity { get; set; } = new();
    internal string MachineId { get; set; } = string.Empty;
    internal string CurrentVersion { get; set; } = string.Empty;
    internal string LastUpdateDate { get; set; } = string.Empty;
    internal string RulesetProfileType { get; set; } = string.Empty;
    internal CurrentUserDTO CurrentUser { get; set; } = new();
    internal Cpu CpuInformations { get; set; } = new();
    internal Ram RamInformations { get; set; } = new();
    internal IEnumerable<Hdd> Hdds { get; set; } = [];
    internal IEnumerable<Interfaces> Interfaces { get; set; } = [];
    internal Wsc WscInformations { get; set; } = new();

    internal long ServiceUpTime => (long)(DateTime.Now - _serviceStart).TotalSeconds;

    /// <summary>
    /// 0 until a client has connected.
    /// </summary>
    internal long ClientUpTime => _clientStart is null ? 0 : (long)(DateTime.Now - _clientStart.Value).TotalSeconds;

    internal void SetServiceUptimeStart() => _serviceStart = DateTime.Now;

    internal void SetClientUptimeStart() => _clientStart = DateTime.Now;
}
