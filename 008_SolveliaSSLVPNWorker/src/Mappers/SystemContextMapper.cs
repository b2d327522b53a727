/*
 * Converts the collected system context into the system information DTO sent to the cloud, using
 * one overloaded Map per part: RAM, OS, CPU, network interfaces, disks with their BitLocker state,
 * and Windows Security Center providers. The top-level Map assembles the tree. It places hardware
 * under System, Security Center data under Security, and client runtime data together with the
 * optional update check result under Client.
 */
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.SystemInformation;
using Solvelia.SSLVPN.DTOs.Update;
using Solvelia.SSLVPN.Models.System;
using Solvelia.SSLVPN.Worker.Aggregates;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Mappers;

[SupportedOSPlatform("Windows")]
internal static class SystemContextMapper
{
    public static RamDTO Map(Ram src)
    {
        return new RamDTO
        {
            Free = src.Free,
            Size = src.Size,
            Used = src.Used
        };
    }
    public static OsDTO Map(Os src)
    {
        return new OsDTO
        {
            Architecture = src.Architecture,
            Lts = src.Lts,
            Platform = src.Platform,
            ServicePack = src.ServicePack,
            Version = src.Version
        };
    }
    public static CpuDTO Map(Cpu src)
    {
        return new CpuDTO
        {
            Name = src.Name,
            Cores = src.Cores,
            Utilization = src.Utilization
        };
    }
    public static InterfacesDTO Map(Interfaces src)
    {
        return new InterfacesDTO
        {
            Name = src.Name,
            Ips = src.Ips
        };
    }
    public static HddDTO Map(Hdd src)
    {
        // Each disk carries its own BitLocker state through the Bitlocker overload.
        return new HddDTO
        {
            Name = src.Name,
            Size = src.Size,
            Used = src.Used,
            Free = src.Free,
            BitlockerStatus = Map(src.BitlockerStatus)
        };
    }
    public static WscDTO Map(Wsc src)
    {
        return new WscDTO
        {
            ProviderFirewall = src.ProviderFirewall,
            ProviderSettings = src.ProviderSettings,
            ProviderAntivirus = src.ProviderAntivirus,
            ProviderInternetSettings = src.ProviderInternetSettings,
            ProviderUAC = src.ProviderUAC,
            ProviderService = src.ProviderService
        };
    }
    public static BitlockerDTO Map(Bitlocker src)
    {
        return new BitlockerDTO
        {
            ProtectionStatus = src.ProtectionStatus,
            EncryptionMethod = src.EncryptionMethod,
            EncryptionStatus = src.EncryptionStatus,
            LockStatus = src.LockStatus,
            EncryptionPercentage = src.EncryptionPercentage
        };
    }
    /// <summary>
    /// A null sequence yields an empty list instead of throwing. Otherwise each element is mapped
    /// in order through the single-item overload.
    /// </summary>
    public static List<InterfacesDTO> Map(IEnumerable<Interfaces> src)
    {
        return src?.Select(Map).ToList() ?? [];
    }
    /// <summary>
    /// Same null handling as the interface list: a null disk sequence maps to an empty list.
    /// </summary>
    public static List<HddDTO> Map(IEnumerable<Hdd> src)
    {
        return src?.Select(Map).ToList() ?? [];
    }
    /// <summary>
    /// A null updateDataDTO leaves UpdateVersion empty and UpdateAvaliable false. An update is
    /// marked available only when the status is Avaliable, and any other status reports false while
    /// still passing on the version.
    /// </summary>
    public static SystemInformationDTO Map(SystemContext src, UpdateOutputDTO? updateDataDTO)
    {
        return new SystemInformationDTO
        {
            System = new SystemDTO
            {
                HardwareSerial = src.Identity.HardwareSerial,
                Hostname = src.Identity.MachineName,
                UptimeSeconds = src.ServiceUpTime,
                Hdd = Map(src.Hdds),
                Interfaces = Map(src.Interfaces),
                Cpu = Map(src.CpuInformations),
                Ram = Map(src.RamInformations)
            },
            Os = Map(src.Identity.OsInformations),
            Security = new SecurityDTO
            {
                Wsc = Map(src.WscInformations)
            },
            Client = new ClientDTO
            {
                RulesetProfile = src.RulesetProfileType,
                LastUpdate = src.LastUpdateDate,
                CurrentVersion = src.CurrentVersion,
                UptimeSeconds = src.ClientUpTime,
                UpdateVersion = updateDataDTO?.Version ?? string.Empty,
                UpdateAvaliable = updateDataDTO != null && updateDataDTO.Status is Enumerations.Update.UpgradeStatus.Avaliable,
            },
            CurrentUser = src.CurrentUser
        };
    }
}
