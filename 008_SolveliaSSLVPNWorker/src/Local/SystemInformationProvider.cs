using Solvelia.SSLVPN.Cloud.DTOs.Jobs.SystemInformation;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models.System;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Win32.Enums;
using Solvelia.SSLVPN.Win32.WSC;
using Solvelia.SSLVPN.Win32.WTS;
using Solvelia.SSLVPN.Worker.Aggregates;
using Solvelia.SSLVPN.Worker.Stores;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Principal;

namespace Solvelia.SSLVPN.Worker.Local;

/// <summary>
/// Fills the service store's system context: the fixed values (identity, OS, CPU, version, user)
/// once at start, the changing ones (memory, load, drives, interfaces, security center) on demand.
/// </summary>
[SupportedOSPlatform("Windows")]
internal class SystemInformationProvider
{
    private readonly IServiceLogger _logger;
    private readonly ServiceStore _serviceStore;
    private readonly IServiceRegistryProvider _serviceRegistryProvider;

    /// <summary>
    /// Raised when GatherDynamicInformationTask has finished.
    /// </summary>
    internal event Action? InformationGathered;

    private SystemContext SystemInformation => _serviceStore.SystemInformation;

    public SystemInformationProvider(IServiceLogger logger, ServiceStore serviceStore, IServiceRegistryProvider serviceRegistryProvider)
    {
        _logger = logger;
        _serviceStore = serviceStore;
        _serviceRegistryProvider = serviceRegistryProvider;
    }

    private static string QueryWmi(string wmiClass, string property, string scope = @"root\CIMV2")
    {
        using var searcher = new ManagementObjectSearcher(scope, $"SELECT {property} FROM {wmiClass}");
        foreach (var item in searcher.Get())
        {
            return item[property]?.ToString()?.Trim() ?? string.Empty;
        }
        return string.Empty;
    }

    private static string GetHealth(WSC_SECURITY_PROVIDER provider)
    {
        try
        {
            return WscService.GetHealthByProvider(provider).ToString();
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// The health of each security center provider.
    /// </summary>
    internal static Wsc ReadWsc() => new()
    {
        ProviderFirewall = GetHealth(WSC_SECURITY_PROVIDER.WSC_SECURITY_PROVIDER_FIREWALL),
        ProviderSettings = GetHealth(WSC_SECURITY_PROVIDER.WSC_SECURITY_PROVIDER_AUTOUPDATE_SETTINGS),
        ProviderAntivirus = GetHealth(WSC_SECURITY_PROVIDER.WSC_SECURITY_PROVIDER_ANTIVIRUS),
        ProviderInternetSettings = GetHealth(WSC_SECURITY_PROVIDER.WSC_SECURITY_PROVIDER_INTERNET_SETTINGS),
        ProviderUAC = GetHealth(WSC_SECURITY_PROVIDER.WSC_SECURITY_PROVIDER_USER_ACCOUNT_CONTROL),
        ProviderService = GetHealth(WSC_SECURITY_PROVIDER.WSC_SECURITY_PROVIDER_SERVICE)
    };

    private static CurrentUserDTO ReadCurrentUser()
    {
        using IWtsService wtsService = WtsServiceFactory.Create();
        string userName = wtsService.GetUserNameFromSession() ?? string.Empty;
        if (string.IsNullOrEmpty(userName))
        {
            return new CurrentUserDTO();
        }

        string sid;
        try
        {
            sid = new NTAccount(userName).Translate(typeof(SecurityIdentifier)).Value;
        }
        catch (Exception)
        {
            sid = string.Empty;
        }
        return new CurrentUserDTO { Name = userName, Sid = sid };
    }

    private static Bitlocker ReadBitlocker(string driveLetter)
    {
        var bitlocker = new Bitlocker();
        try
        {
            using var searcher = new ManagementObjectSearcher(@"root\CIMV2\Security\MicrosoftVolumeEncryption",
                $"SELECT * FROM Win32_EncryptableVolume WHERE DriveLetter = '{driveLetter}'");
            foreach (ManagementObject volume in searcher.Get())
            {
                bitlocker.ProtectionStatus = volume["ProtectionStatus"]?.ToString() ?? string.Empty;

                var conversion = volume.InvokeMethod("GetConversionStatus", null, null);
                bitlocker.EncryptionStatus = conversion?["ConversionStatus"]?.ToString() ?? string.Empty;
                bitlocker.EncryptionPercentage = Convert.ToInt32(conversion?["EncryptionPercentage"] ?? 0);

                var method = volume.InvokeMethod("GetEncryptionMethod", null, null);
                bitlocker.EncryptionMethod = method?["EncryptionMethod"]?.ToString() ?? string.Empty;

                var lockStatus = volume.InvokeMethod("GetLockStatus", null, null);
                bitlocker.LockStatus = lockStatus?["LockStatus"]?.ToString() ?? string.Empty;
            }
        }
        catch (Exception)
        {
            // BitLocker is not available on this edition or volume.
        }
        return bitlocker;
    }

    private static IEnumerable<Hdd> ReadHdds()
    {
        return DriveInfo.GetDrives()
            .Where(drive => drive.DriveType == DriveType.Fixed && drive.IsReady)
            .Select(drive => new Hdd
            {
                Name = drive.Name,
                Size = drive.TotalSize,
                Free = drive.TotalFreeSpace,
                Used = drive.TotalSize - drive.TotalFreeSpace,
                BitlockerStatus = ReadBitlocker(drive.Name.TrimEnd('\\'))
            })
            .ToList();
    }

    private static IEnumerable<Interfaces> ReadInterfaces()
    {
        return NetworkInterface.GetAllNetworkInterfaces()
            .Where(networkInterface => networkInterface.OperationalStatus == OperationalStatus.Up
                && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .Select(networkInterface => new Interfaces
            {
                Name = networkInterface.Name,
                Ips = networkInterface.GetIPProperties().UnicastAddresses
                    .Where(address => address.Address.AddressFamily is AddressFamily.InterNetwork or AddressFamily.InterNetworkV6)
                    .Select(address => address.Address.ToString())
                    .ToList()
            })
            .ToList();
    }

    private static Ram ReadRam()
    {
        // Win32_OperatingSystem reports kilobytes.
        long size = long.TryParse(QueryWmi("Win32_OperatingSystem", "TotalVisibleMemorySize"), out var total) ? total * 1024 : 0;
        long free = long.TryParse(QueryWmi("Win32_OperatingSystem", "FreePhysicalMemory"), out var available) ? available * 1024 : 0;
        return new Ram { Size = size, Free = free, Used = size - free };
    }

    private void GatherStaticInformation()
    {
        string caption = QueryWmi("Win32_OperatingSystem", "Caption");

        SystemInformation.Identity = new SystemIdentity
        {
            MachineName = Environment.MachineName,
            HardwareSerial = QueryWmi("Win32_BIOS", "SerialNumber"),
            OsArchitecture = RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant(),
            OsInformations = new Os
            {
                Platform = string.IsNullOrEmpty(caption) ? Environment.OSVersion.Platform.ToString() : caption,
                Version = Environment.OSVersion.Version.ToString(),
                Architecture = RuntimeInformation.OSArchitecture.ToString(),
                ServicePack = Environment.OSVersion.ServicePack,
                Lts = caption.Contains("LTSC", StringComparison.OrdinalIgnoreCase) || caption.Contains("LTSB", StringComparison.OrdinalIgnoreCase)
            }
        };

        SystemInformation.MachineId = _serviceRegistryProvider.GetMachineId().Replace("-", "").ToLowerInvariant();
        SystemInformation.CurrentVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? string.Empty;
        SystemInformation.RulesetProfileType = _serviceRegistryProvider.ReadProfile().Name;
        SystemInformation.CpuInformations = new Cpu
        {
            Name = _serviceRegistryProvider.ReadCpuName(),
            Cores = _serviceRegistryProvider.ReadCpuCoresCount()
        };
    }

    private void GatherDynamicInformation()
    {
        SystemInformation.CurrentUser = ReadCurrentUser();
        SystemInformation.RamInformations = ReadRam();
        SystemInformation.CpuInformations.Utilization = double.TryParse(QueryWmi("Win32_Processor", "LoadPercentage"), out var load) ? load : 0;
        SystemInformation.Hdds = ReadHdds();
        SystemInformation.Interfaces = ReadInterfaces();
        SystemInformation.WscInformations = ReadWsc();
    }

    internal async Task InitializeAsync()
    {
        try
        {
            GatherStaticInformation();
        }
        catch (Exception ex)
        {
            await _logger.LogWarning($"Failed reading system informations, exception: '{ex.Message}'");
        }
    }

    /// <summary>
    /// Gathers in the background and raises InformationGathered when done, also after a failure.
    /// </summary>
    internal void GatherDynamicInformationTask()
    {
        Task.Run(async () =>
        {
            try
            {
                GatherDynamicInformation();
            }
            catch (Exception ex)
            {
                await _logger.LogWarning($"Failed gathering system informations, exception: '{ex.Message}'");
            }
            InformationGathered?.Invoke();
        });
    }
}
