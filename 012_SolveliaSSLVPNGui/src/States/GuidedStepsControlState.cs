/*
 * Gathers the data for a new connection across the guided creation steps in one shared
 * ConnectionCreationObject, which step view models fill through the setters here. The chosen
 * import type decides which of SslVpnConfig and WgConfig exists. SSL VPN option values are routed
 * by option name through a map of setter actions and are dropped when no SSL VPN config is
 * present. Server lists are edited by collection kind, with removal matched by case-insensitive
 * name. DisposeConnectionCreationObject resets the shared state for the next run.
 */
using Microsoft.Win32;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Factories;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Gui.States;
internal class GuidedStepsControlState : StateBase
{
    private VmBase _currentVm;

    /// <summary>
    /// Maps option names such as "TunMtu", "LinkMtu" and "RemoteCertTls" to actions that write a
    /// string value into an OVPNConfig; names missing from the map are ignored by
    /// SetSslVpnConfigAsync.
    /// </summary>
    private readonly Dictionary<string, Action<OVPNConfig, string>> _optionsActions = CollectionFactory.CreateSslVpnConfigMap();
    private readonly ConnectionCreationObject _connectionCreationObject = new();

    private RemoteServer _serverToAdd = new();

    /// <summary>
    /// Starts at the Desktop folder, or empty if that lookup throws;
    /// DisposeConnectionCreationObject sets it back the same way.
    /// </summary>
    private string _fileDirectory = GetInitialDirectory();

    public VmBase CurrentVm
    {
        get { return _currentVm; }
        set
        {
            _currentVm?.Dispose();

            _currentVm = value;

            CurrentVmChanged?.Invoke();
        }
    }

    public ConnectionCreationObject ConnectionCreationObject => _connectionCreationObject;

    public RemoteServer ServerToAdd { get => _serverToAdd; set => _serverToAdd = value; }

    public string FileDirectory { get => _fileDirectory; set => _fileDirectory = value; }

    private static string GetInitialDirectory()
    {
        try
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    #region ConnectionObject
    public void SetConnectionName(string name)
    {
        _connectionCreationObject.ConnectionName = name;
        ConnectionNameChanged?.Invoke();
    }

    /// <summary>
    /// Keeps only one of the two configs: Ovpn clears WgConfig and initializes SslVpnConfig, and
    /// any other type clears SslVpnConfig and initializes WgConfig.
    /// </summary>
    public void SetConnectionType(ImportTypeEnum importTypeEnum)
    {
        _connectionCreationObject.ImportType = importTypeEnum;
        if (importTypeEnum == ImportTypeEnum.Ovpn)
        {
            _connectionCreationObject.WgConfig = null;
            _connectionCreationObject.InitializeSslVpnConfig();
        }
        else
        {
            _connectionCreationObject.SslVpnConfig = null;
            _connectionCreationObject.InitializeWgConfig();
        }
    }
    #endregion

    #region ServerHosts
    /// <summary>
    /// Appends to the collection chosen by kind, and a kind not listed adds nothing; duplicates are
    /// not checked here, so CheckRemoteServerNamesAsync covers remote servers.
    /// </summary>
    public ValueTask AddServerAsync(RemoteServer remoteHost, ServerCollectionTypes serverCollectionTypes)
    {
        switch (serverCollectionTypes)
        {
            case ServerCollectionTypes.AllowedIps:
                _connectionCreationObject.AllowedIps.Add(remoteHost);
                break;
            case ServerCollectionTypes.RemoteServers:
                _connectionCreationObject.RemoteServers.Add(remoteHost);
                break;
            case ServerCollectionTypes.DnsServers:
                _connectionCreationObject.DnsServers.Add(remoteHost);
                break;
            case ServerCollectionTypes.EndpointServers:
                _connectionCreationObject.EndpointServers.Add(remoteHost);
                break;
        }
        return ValueTask.CompletedTask;
    }

    public async ValueTask RemoveServerAsync(RemoteServer remoteServer, ServerCollectionTypes serverCollectionTypes)
    {
        switch (serverCollectionTypes)
        {
            case ServerCollectionTypes.AllowedIps:
                await RemoveServerItemAsync(remoteServer, _connectionCreationObject.AllowedIps);
                break;
            case ServerCollectionTypes.RemoteServers:
                await RemoveServerItemAsync(remoteServer, _connectionCreationObject.RemoteServers);
                break;
            case ServerCollectionTypes.DnsServers:
                await RemoveServerItemAsync(remoteServer, _connectionCreationObject.DnsServers);
                break;
            case ServerCollectionTypes.EndpointServers:
                await RemoveServerItemAsync(remoteServer, _connectionCreationObject.EndpointServers);
                break;
        }
    }

    /// <summary>
    /// Only RemoteServers is searched, case-insensitively, so "Server1" matches an existing
    /// "SERVER1".
    /// </summary>
    public ValueTask<bool> CheckRemoteServerNamesAsync(string remoteServerName)
    {
        bool containsRemoteServer = _connectionCreationObject.RemoteServers.Any(remoteServer => remoteServer.Name.Equals(remoteServerName, StringComparison.OrdinalIgnoreCase));
        return ValueTask.FromResult(containsRemoteServer);
    }

    /// <summary>
    /// Removes the first entry whose name matches case-insensitively, which need not be the same
    /// instance; First throws InvalidOperationException when nothing matches, and that surfaces
    /// from RemoveServerAsync.
    /// </summary>
    private static ValueTask RemoveServerItemAsync(RemoteServer remoteServer, ObservableCollection<RemoteServer> serverCollection)
    {
        RemoteServer serverItem = serverCollection.First(remoteHostsItemVm => remoteHostsItemVm.Name.Equals(remoteServer.Name, StringComparison.OrdinalIgnoreCase));
        int indexToRemove = serverCollection.IndexOf(serverItem);

        serverCollection.RemoveAt(indexToRemove);

        return ValueTask.CompletedTask;
    }
    #endregion

    #region SslVpnConfig
    public void SetCaPath(string path) => _connectionCreationObject.CaFile = path;
    public void SetPrivateKeyPath(string path) => _connectionCreationObject.PrivateKeyFile = path;
    public void SetPublicKeyPath(string path) => _connectionCreationObject.PublicKeyFile = path;

    /// <summary>
    /// async void, so callers cannot await it; exceptions from the mapped action are caught inside
    /// SetSslVpnConfigAsync.
    /// </summary>
    public async void SetSslVpnConfigValue(string optionsName, string value)
    {
        await SetSslVpnConfigAsync(optionsName, value);
    }

    /// <summary>
    /// Keeps a single MTU: setting TunMtu zeroes LinkMtu first and the reverse, so entering TunMtu
    /// "1400" leaves LinkMtu at 0. A null value still zeroes the other MTU, because the null check
    /// comes later.
    /// </summary>
    public async void SetSslVpnMtuValue(bool isTunMtu, string value)
    {
        if (_connectionCreationObject.SslVpnConfig is null)
        {
            return;
        }

        if (isTunMtu)
        {
            _connectionCreationObject.SslVpnConfig.LinkMtu = 0;

            await SetSslVpnConfigAsync("TunMtu", value);
        }
        else
        {
            _connectionCreationObject.SslVpnConfig.TunMtu = 0;

            await SetSslVpnConfigAsync("LinkMtu", value);
        }
    }
    #endregion

    #region WgConfig
    /// <summary>
    /// Goes through the "RemoteCertTls" map entry, so it only has an effect while an SslVpnConfig
    /// exists.
    /// </summary>
    public async void SetRemoteCertTls(string value)
    {
        await SetSslVpnConfigAsync("RemoteCertTls", value.ToString());
    }

    public void SetTlsPath(string path) => _connectionCreationObject.TlsFile = path;
    #endregion



    /// <summary>
    /// Does nothing when there is no SSL VPN config or the value is null. Unknown option names are
    /// ignored, and any exception thrown by the mapped action is caught and discarded.
    /// </summary>
    private ValueTask SetSslVpnConfigAsync(string optionsName, string value)
    {
        if (_connectionCreationObject.SslVpnConfig is null || value is null)
        {
            return ValueTask.CompletedTask;
        }

        try
        {
            if (_optionsActions.TryGetValue(optionsName, out Action<OVPNConfig, string> action))
            {
                action(_connectionCreationObject.SslVpnConfig, value);
            }

        }
        catch (Exception)
        {
        }

        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// Gives a fresh server draft and initial directory, then disposes the creation object; the
    /// readonly field keeps the same instance in use afterwards.
    /// </summary>
    public void DisposeConnectionCreationObject()
    {
        _serverToAdd = new();
        _fileDirectory = GetInitialDirectory();
        _connectionCreationObject.Dispose();
    }

    #region Events
    public event Action ConnectionNameChanged;

    public event Action CurrentVmChanged;

    #endregion
}
