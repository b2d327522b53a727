using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Models;

/// <summary>
/// One diagnosis step's result; only the parts the step produced are set.
/// </summary>
public class DiagnosisResult
{
    public PublicIP? PublicIP { get; set; }
    public ServerConnectivity? ServerConnectivity { get; set; }
    public VpnConnectivity? VpnConnectivity { get; set; }

    /// <summary>
    /// The server that resolved, when the whole diagnosis ran.
    /// </summary>
    public RemoteServer? RemoteServer { get; set; }

    /// <summary>
    /// The report lines written so far.
    /// </summary>
    public List<string>? Report { get; set; }
}

public class PublicIP
{
    public bool Error { get; set; }
    public string ErrorMessage { get; set; } = string.Empty;
    public string IP { get; set; } = string.Empty;
}

public class ServerConnectivity
{
    public Resolution Resolution { get; set; } = new();
    public Reachability Reachability { get; set; } = new();
}

public class Resolution
{
    public bool Resolved { get; set; }
    public string ErrorMessage { get; set; } = string.Empty;
}

public class Reachability
{
    public bool IsReachable { get; set; }
    public string ErrorMessage { get; set; } = string.Empty;
}

public class VpnConnectivity
{
    /// <summary>
    /// True when the VPN connection works.
    /// </summary>
    public bool Connection { get; set; }
    public VpnErrorMessageEnum ErrorMessage { get; set; }
    public VpnErrorAdviseEnum Advise { get; set; }

    /// <summary>
    /// Extra data for the message, e.g. the adapter that already uses the address.
    /// </summary>
    public string OptData { get; set; } = string.Empty;
}
