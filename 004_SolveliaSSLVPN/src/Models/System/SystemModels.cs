namespace Solvelia.SSLVPN.Models.System;

/// <summary>
/// The machine's memory in bytes.
/// </summary>
public class Ram
{
    public long Size { get; set; }
    public long Used { get; set; }
    public long Free { get; set; }
}

public class Os
{
    public string Platform { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public string Architecture { get; set; } = string.Empty;
    public string ServicePack { get; set; } = string.Empty;

    /// <summary>
    /// True for a long-term servicing edition.
    /// </summary>
    public bool Lts { get; set; }
}

public class Cpu
{
    public string Name { get; set; } = string.Empty;
    public int Cores { get; set; }

    /// <summary>
    /// Load in percent.
    /// </summary>
    public double Utilization { get; set; }
}

/// <summary>
/// A network interface and its addresses.
/// </summary>
public class Interfaces
{
    public string Name { get; set; } = string.Empty;
    public IEnumerable<string> Ips { get; set; } = [];
}

/// <summary>
/// A drive; sizes in bytes.
/// </summary>
public class Hdd
{
    public string Name { get; set; } = string.Empty;
    public long Size { get; set; }
    public long Used { get; set; }
    public long Free { get; set; }
    public Bitlocker BitlockerStatus { get; set; } = new();
}

/// <summary>
/// A drive's BitLocker state, as the volume reports it.
/// </summary>
public class Bitlocker
{
    public string ProtectionStatus { get; set; } = string.Empty;
    public string EncryptionMethod { get; set; } = string.Empty;
    public string EncryptionStatus { get; set; } = string.Empty;
    public string LockStatus { get; set; } = string.Empty;
    public int EncryptionPercentage { get; set; }
}

/// <summary>
/// The health of each Windows Security Center provider.
/// </summary>
public class Wsc
{
    public string ProviderFirewall { get; set; } = string.Empty;
    public string ProviderSettings { get; set; } = string.Empty;
    public string ProviderAntivirus { get; set; } = string.Empty;
    public string ProviderInternetSettings { get; set; } = string.Empty;
    public string ProviderUAC { get; set; } = string.Empty;
    public string ProviderService { get; set; } = string.Empty;
}
