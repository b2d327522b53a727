/*
 * Wraps a Connection together with its network adapter and the time it started, and derives
 * traffic figures from the adapter's byte counters. Totals return the raw counters, while averages
 * divide kibibytes by the seconds elapsed since ConnectionStart, and every figure falls back to 0
 * on any exception. HasPin and HasUndefinedCredentialState read the Connection to describe its pin
 * and credential setup.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Core.Aggregates;

public class ConnectionObject
{
    public string? Id => Connection.Id;

    public string LastMessage { get; set; } = string.Empty;

    public DateTime ConnectionStart { get; set; }

    public NetworkDevice Adapter { get; set; }

    public Connection? Connection { get; set; }

    /// <summary>
    /// Filled only through AddStatistics; the copy constructor shares this same list with the
    /// source object.
    /// </summary>
    public List<double> Statistics { get; }

    public bool HasPin
    {
        get
        {
            // True only for a pin of exactly six characters; a null pin gives false.
            if (Connection.Pin != null)
            {
                return Connection?.Pin?.Length > 0 && Connection?.Pin?.Length == 6;
            }

            return false;
        }
    }

    public bool HasUndefinedCredentialState
    {
        // WireGuard connections are never reported as undefined; other types defer to
        // GetCredentialState.
        get => Connection.ImportType != ImportTypeEnum.Wireguard && GetCredentialState();
    }

    public ConnectionObject(NetworkDevice adapter, Connection connection)
    {
        Adapter = adapter;
        Connection = connection;
        Statistics = new List<double>();
    }

    /// <summary>
    /// Carries over the start time, the adapter, the connection and the Statistics list by
    /// reference, while LastMessage starts empty again.
    /// </summary>
    public ConnectionObject(ConnectionObject connectionObject)
    {
        ConnectionStart = connectionObject.ConnectionStart;
        Adapter = connectionObject.Adapter;
        Connection = connectionObject.Connection;
        Statistics = connectionObject.Statistics;
    }

    private bool GetCredentialState()
    {
        try
        {
            // Undefined means a version other than "1.0", no username or user password, and no
            // auth user/pass on an OpenVPN config; any exception, such as a null Version, counts
            // as defined and gives false.
            var isOldStaticVersion = Connection.Version.Equals("1.0", StringComparison.Ordinal);
            var hasPinSet = Connection.HasUserName || Connection.HasUserPass;
            var isAuthUsernamePass = Connection.HasAuthUserPass && Connection.Config is OVPNConfig;

            if (!isOldStaticVersion && !isAuthUsernamePass && !hasPinSet)
            {
                return true;
            }

            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public void AddStatistics(double value)
    {
        Statistics.Add(value);
    }

    public double CalculateAverageUpload()
    {
        try
        {
            // Result is in KiB per second: 2,048,000 bytes sent over 100 seconds gives 2,048,000 /
            // 1024 = 2000 KiB, which is 20 KiB/s.
            var timeDiff = (DateTime.Now - ConnectionStart).TotalSeconds;
            var result = Adapter.BytesSent / 1024.0 / timeDiff;
            return result;
        }
        catch
        {
            return 0;
        }
    }

    public double CalculateAverageDownload()
    {
        try
        {
            // The same calculation as the upload average, applied to received bytes.
            var timeDiff = (DateTime.Now - ConnectionStart).TotalSeconds;
            var result = Adapter.BytesReceived / 1024.0 / timeDiff;
            return result;
        }
        catch
        {
            return 0;
        }
    }

    public long GetTotalUpload()
    {
        try
        {
            // Raw byte count, not KiB, unlike the averages.
            var result = Adapter.BytesSent;
            return result;
        }
        catch
        {
            return 0;
        }
    }

    public double GetAverageUpload()
    {
        try
        {
            // Computes exactly what CalculateAverageUpload does.
            var timeDiff = (DateTime.Now - ConnectionStart).TotalSeconds;
            var result = Adapter.BytesSent / 1024.0 / timeDiff;
            return result;
        }
        catch
        {
            return 0;
        }
    }

    public long GetTotalDownload()
    {
        try
        {
            var result = Adapter.BytesReceived;
            return result;
        }
        catch
        {
            return 0;
        }
    }

    public double GetAverageDownload()
    {
        try
        {
            // Computes exactly what CalculateAverageDownload does.
            var timeDiff = (DateTime.Now - ConnectionStart).TotalSeconds;
            var result = Adapter.BytesReceived / 1024.0 / timeDiff;
            return result;
        }
        catch
        {
            return 0;
        }
    }
}
