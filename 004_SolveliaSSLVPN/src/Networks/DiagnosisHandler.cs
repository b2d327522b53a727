/*
 * Runs connection diagnostics and reports them in two ways. Each check appends lines to a shared
 * text report and raises DiagnosisResultEvent with only its own section filled, while GetDiagnosis
 * returns a combined result instead. Initialize must be called first: it binds the connection that
 * GetServerConnectivity reads and starts a fresh report, which every check then adds to until the
 * next Initialize. Server checks pick the first remote server that yields an address, then try a
 * socket connect to it.
 */
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.Versioning;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Networks;

[SupportedOSPlatform("Windows")]
internal class DiagnosisHandler : IDiagnosisHandler
{
    /// <summary>
    /// Accumulates the readable lines from every check since the last Initialize; WriteReport hands
    /// this list to subscribers.
    /// </summary>
    private readonly List<string> _report = [];
    private Connection? _connection;

    public event EventHandler<DiagnosisResult>? DiagnosisResultEvent;

    /// <summary>
    /// Any exception is reported as unreachable and its message returned, including a non-numeric
    /// port rejected by int.Parse or an IP that cannot be parsed. "tcp" is matched
    /// case-insensitively, and every other protocol value takes the UDP branch.
    /// </summary>
    private Reachability GetServerReachability(RemoteServer server)
    {
        try
        {
            var protocol = server.Protocol.ToLower();
            // Uses the address that GetServerResolution set for IP literals; after a DNS lookup
            // the address is only in IP, so it is parsed here.
            var address = server.ResolvedIP ?? IPAddress.Parse(server.IP);
            var port = int.Parse(server.Port);

            if (protocol == "tcp")
            {
                using var client = new TcpClient();
                client.Connect(address, port);
                client.Close();
            }
            else
            {
                using var client = new UdpClient();
                client.Connect(address, port);
                client.Close();
            }

            var isReachable = $"[Success] Server {server.Name} with the IP {server.IP} is reachable at port {server.Port}";
            _report.Add(isReachable);
            return new Reachability
            {
                IsReachable = true
            };
        }
        catch (Exception ex)
        {
            var isNotReachable = "[Error] Trying to reach server: " + ex.Message;
            _report.Add(isNotReachable);
            return new Reachability
            {
                IsReachable = false,
                ErrorMessage = ex.Message
            };
        }
    }

    /// <summary>
    /// Walks the servers in order and returns the first one that yields an address, changing that
    /// list entry in place. An empty DNS result moves on silently, and a lookup exception adds an
    /// error line before moving on. When no server resolves it returns a new RemoteServer, and
    /// callers treat an empty IP as unresolved.
    /// </summary>
    private RemoteServer GetServerResolution(List<RemoteServer> remoteServers)
    {
        foreach (var rs in remoteServers)
        {
            try
            {
                // An IP literal needs no lookup, and this path adds no report line.
                if (IPAddress.TryParse(rs.IP, out var resolvedIp))
                {
                    rs.ResolvedIP = resolvedIp;
                    return rs;
                }

                // The lookup uses the server's Name, not its IP.
                var resolvedServer = Dns.GetHostEntry(rs.Name).AddressList;

                if (resolvedServer.Length == 0)
                {
                    continue;
                }

                // Only the first address is kept; for a name with two addresses, the one the
                // resolver lists first is used.
                var ip = resolvedServer[0].ToString();
                var isResolved = $"[Success] Server " + rs.Name + " has the IP " + ip;
                _report.Add(isResolved);
                // Overwrites IP with the resolved address so that GetServerReachability can parse
                // it.
                rs.IP = ip;
                return rs;
            }
            catch (Exception ex)
            {
                var isNotResolved = $"[Error] Trying to resolve " + rs.Name + ": " + ex.Message;
                _report.Add(isNotResolved);
            }
        }

        return new RemoteServer();
    }

    /// <summary>
    /// Used by GetDiagnosis. On any failure it records the bare exception message and returns an
    /// empty string instead of throwing.
    /// </summary>
    private async Task<string> GetPublicIp()
    {
        try
        {
            using var httpClient = new HttpClient();
            using var response = await httpClient.GetAsync("https://checkip.example/");

            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }
        catch (Exception e)
        {
            _report.Add(e.Message);
            return string.Empty;
        }
    }

    /// <summary>
    /// Resets the report for a new run; the header's tt adds the AM/PM designator after the 24-hour
    /// time.
    /// </summary>
    public void Initialize(Connection connection)
    {
        _connection = connection;
        _report.Clear();
        _report.Add(
            $"--- Report for {_connection.Name} {DateTime.Now:yyyy:MM:dd HH:mm:ss tt} ---");
    }

    /// <summary>
    /// Publishes the accumulated report list through the event as DiagnosisResult.Report.
    /// </summary>
    public void WriteReport(string path)
    {
        DiagnosisResultEvent?.Invoke(this, new DiagnosisResult
        {
            Report = _report
        });
    }

    /// <summary>
    /// Unlike GetPublicIp, this raises the event itself and sets Error whenever an error line was
    /// built, leaving IP empty on failure.
    /// </summary>
    public async Task GetPublicIP()
    {
        var error = string.Empty;
        var ip = string.Empty;
        
        try
        {
            var http = new HttpClient();
            using var response = await http.GetAsync("https://checkip.example/");

            response.EnsureSuccessStatusCode();
            ip = await response.Content.ReadAsStringAsync();
            var isSuccess = "[Success] Got Public IP: " + ip;
            _report.Add(isSuccess);
        }
        catch (Exception ex)
        {
            error = $"[Error] Trying to fetch public ip: " + ex.Message;
            _report.Add(error);
        }

        DiagnosisResultEvent?.Invoke(this, new DiagnosisResult
        {
            PublicIP = new PublicIP
            {
                Error = error.Length > 0,
                ErrorMessage = error,
                IP = ip
            }
        });
    }

    public void GetServerConnectivity()
    {
        // Without a bound connection and config, both resolution and reachability are reported as
        // failed with the same message, and no report line is added.
        if (_connection == null || _connection.Config == null)
        {
            DiagnosisResultEvent?.Invoke(this, new DiagnosisResult
            {
                ServerConnectivity = new ServerConnectivity
                {
                    Resolution = new Resolution
                    {
                        ErrorMessage = "Connection or config was null",
                        Resolved = false
                    },
                    Reachability = new Reachability
                    {
                        ErrorMessage = "Connection or config was null",
                        IsReachable = false
                    }
                }
            });
            return;
        }

        var servers = _connection.Config.RemoteServers;
        var server = GetServerResolution(servers);
        var resolution = new Resolution
        {
            Resolved = !string.IsNullOrEmpty(server.IP)
        };

        // Reachability is only tried after a server resolved; otherwise a fixed error is reported
        // without touching the network.
        var reachability = resolution.Resolved
            ? GetServerReachability(server)
            : new Reachability
            {
                IsReachable = false,
                ErrorMessage = "[Error] Servername could not be resolved"
            };

        DiagnosisResultEvent?.Invoke(this, new DiagnosisResult
        {
            ServerConnectivity = new ServerConnectivity
            {
                Resolution = resolution,
                Reachability = reachability
            }
        });
    }

    /// <summary>
    /// Classifies the VPN client's messages. They are checked in order, and the first one that
    /// matches a known phrase sets the error and the advice, then the loop stops. If nothing
    /// matches, Unknown with CheckLog advice is reported. The result always reports Connection as
    /// false, and two lines are added to the report.
    /// </summary>
    public void GetVPNConnectivity(List<string> errorMessages)
    {
        var errorMessage = VpnErrorMessageEnum.Unknown;
        var advise = VpnErrorAdviseEnum.CheckLog;
        var optData = string.Empty;

        foreach (var currentErrorMessage in errorMessages)
        {
            if (currentErrorMessage.Contains("Ip address already exists") ||
                currentErrorMessage.Contains("ip is allready in use"))
            {
                errorMessage = VpnErrorMessageEnum.AlreadyInUse;
                advise = VpnErrorAdviseEnum.DisconnectFromOtherSources;
                // For an address conflict, the details come from the first message in the whole
                // list that contains "is using:", not necessarily the current one.
                var e = errorMessages.Find(x => x.Contains("is using:"));

                if (e == null)
                {
                    break;
                }

                var split = e.Split(',');
                if (split.Length < 3)
                {
                    break;
                }

                optData = $"{optData}{split[1]}, {split[2]}";
                break;
            }

            if (currentErrorMessage.Contains("authentication failure") || currentErrorMessage.Contains("Auth failure"))
            {
                errorMessage = VpnErrorMessageEnum.AuthFailure;
                advise = VpnErrorAdviseEnum.CheckCredentials;
                break;
            }

            if (currentErrorMessage.Contains("none of the given hosts resolve") ||
                currentErrorMessage.Contains("Could not resolve hostname"))
            {
                errorMessage = VpnErrorMessageEnum.HostResolve;
                advise = VpnErrorAdviseEnum.CheckInternet;
                break;
            }

            if (currentErrorMessage.Contains("The maximum number of allowed connections"))
            {
                errorMessage = VpnErrorMessageEnum.ConnectionsExhausted;
                advise = VpnErrorAdviseEnum.DisconnectFromOtherSources;
                break;
            }

            if (currentErrorMessage.Contains("Failed to create adapter"))
            {
                errorMessage = VpnErrorMessageEnum.AdapterInUse;
                advise = VpnErrorAdviseEnum.TryAgain;
                break;
            }

            if (currentErrorMessage.Contains("Failed to establish connection with the server"))
            {
                errorMessage = VpnErrorMessageEnum.CouldNotEstablishConnection;
                advise = VpnErrorAdviseEnum.CheckConfig;
                break;
            }
        }

        var err = $"[Error] Trying to establish Vpnconnection: {errorMessage}";
        var otp = $"[Information] Advise: {advise}";

        _report.Add(err);
        _report.Add(otp);

        DiagnosisResultEvent?.Invoke(this, new DiagnosisResult
        {
            VpnConnectivity = new VpnConnectivity
            {
                ErrorMessage = errorMessage,
                Advise = advise,
                Connection = false,
                OptData = optData
            }
        });
    }

    /// <summary>
    /// Runs resolution, then reachability, then the public IP lookup, and returns the combined
    /// result instead of raising the event, while still adding report lines. Throws
    /// ArgumentException when the connection has no config or no server list. Reachability is tried
    /// even when no server resolved.
    /// </summary>
    public async Task<DiagnosisResult> GetDiagnosis(Connection connection)
    {
        var servers = connection.Config?.RemoteServers;

        if (servers == null)
        {
            throw new ArgumentException("remoteServers");
        }

        var server = GetServerResolution(servers);
        var resolution = new Resolution
        {
            Resolved = !string.IsNullOrEmpty(server.IP)
        };

        var reachability = GetServerReachability(server);
        var publicIp = await GetPublicIp();

        return new DiagnosisResult
        {
            PublicIP = new PublicIP
            {
                Error = false,
                ErrorMessage = "Got public IP successfully",
                IP = publicIp
            },
            ServerConnectivity = new ServerConnectivity
            {
                Resolution = resolution,
                Reachability = reachability
            },
            RemoteServer = server
        };
    }

    /// <summary>
    /// Lets outside code push a prepared result to the same subscribers as the built-in checks.
    /// </summary>
    public void SetDiagnosisResult(DiagnosisResult diagnosisResult)
    {
        DiagnosisResultEvent?.Invoke(this, diagnosisResult);
    }
}
