/*
 * Backs the SSL VPN options step of the guided setup: MTU, verbosity, ping and retry values,
 * cipher, hash, gateway redirect and the server-certificate check are edited here, and every
 * change is pushed into the GuidedStepsControlState through its Set* methods. Verbosity and the
 * ping and retry fields are read directly from the connection's OVPNConfig. The other choices keep
 * local backing fields, which the constructor seeds once from that config. When no config exists,
 * only a default hash is picked. Next and Back come from factory delegates, and failures surface
 * through the error modal.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Exceptions;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.GuidedContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Pages.Guided.OptionsStep;

internal class SslVpnOptionsStepControlVm : VmBase
{
    private readonly GuidedPageState _guidedPageState;
    private readonly GuidedStepsControlState _guidedStepsControlState;
    private readonly INavigator _openModalNavigator;
    private readonly IList<string> _encryptionList;
    private readonly IList<string> _hashList;

    /// <summary>
    /// Held as object; only their ToString text is passed to the config.
    /// </summary>
    private object? _selectedEncryptionItem;
    private object? _selectedHashItem;

    /// <summary>
    /// Defaults used when the config has no MTU: tun-mtu mode with a value of 1500. IsTunMtu and
    /// MtuValue are always sent to the state together.
    /// </summary>
    private bool _isTunMtu = true;
    private string _mtuValue = "1500";
    private bool _redirectGateway;
    private bool _isServerCertificate;

    /// <summary>
    /// Null when the connection has no SSL VPN config yet; the getters below then show empty text.
    /// </summary>
    private OVPNConfig? SslVpnConfig => _guidedStepsControlState.ConnectionCreationObject.SslVpnConfig;

    #region Properties
    public bool IsTunMtu
    {
        get => _isTunMtu;
        set
        {
            // Each change resends both the mode and the current value, so switching mode keeps the
            // typed number. For example, switching tun-mtu off while the value is 1500 passes
            // (false, "1500").
            _isTunMtu = value;
            _guidedStepsControlState.SetSslVpnMtuValue(_isTunMtu, _mtuValue);
            OnPropertyChanged();
        }
    }

    public string MtuValue
    {
        get => _mtuValue;
        set
        {
            _mtuValue = value;
            _guidedStepsControlState.SetSslVpnMtuValue(_isTunMtu, _mtuValue);
            OnPropertyChanged();
        }
    }

    public string Verbosity
    {
        // Shows the config number as text. The setter hands the raw text and the member name Verb
        // to the state, and no conversion happens here. Ping, PingRestart and ConnectRetry work
        // the same way.
        get => SslVpnConfig?.Verb.ToString() ?? string.Empty;
        set
        {
            _guidedStepsControlState.SetSslVpnConfigValue("Verb", value);
            OnPropertyChanged();
        }
    }

    public string Ping
    {
        get => SslVpnConfig?.Ping.ToString() ?? string.Empty;
        set
        {
            _guidedStepsControlState.SetSslVpnConfigValue("Ping", value);
            OnPropertyChanged();
        }
    }

    public string PingRestart
    {
        get => SslVpnConfig?.PingRestart.ToString() ?? string.Empty;
        set
        {
            _guidedStepsControlState.SetSslVpnConfigValue("PingRestart", value);
            OnPropertyChanged();
        }
    }

    public string ConnectRetry
    {
        get => SslVpnConfig?.ConnectRetry.ToString() ?? string.Empty;
        set
        {
            _guidedStepsControlState.SetSslVpnConfigValue("ConnectRetry", value);
            OnPropertyChanged();
        }
    }

    public IList<string> EncryptionList => _encryptionList;

    public object? SelectedEncryptionItem
    {
        get => _selectedEncryptionItem;
        set
        {
            _selectedEncryptionItem = value;
            // A null selection passes null to the state.
            _guidedStepsControlState.SetSslVpnConfigValue("Cipher", _selectedEncryptionItem?.ToString());
            OnPropertyChanged();
        }
    }

    public IList<string> HashList => _hashList;

    public object? SelectedHashItem
    {
        get => _selectedHashItem;
        set
        {
            _selectedHashItem = value;
            _guidedStepsControlState.SetSslVpnConfigValue("Auth", _selectedHashItem?.ToString());
            OnPropertyChanged();
        }
    }

    public bool RedirectGateway
    {
        get => _redirectGateway;
        set
        {
            _redirectGateway = value;

            // Turning it on sends the directive text redirect-gateway def1; turning it off sends
            // an empty string.
            _guidedStepsControlState.SetSslVpnConfigValue("RedirectGateway", _redirectGateway ? "redirect-gateway def1" : string.Empty);
            OnPropertyChanged();
        }
    }

    public bool IsServerCertificate
    {
        get => _isServerCertificate;
        set
        {
            _isServerCertificate = value;
            // Checked sends server to SetRemoteCertTls; unchecked sends an empty string.
            if(value)
            {
                _guidedStepsControlState.SetRemoteCertTls("server");
            }
            else
            {
                _guidedStepsControlState.SetRemoteCertTls(string.Empty);
            }

            OnPropertyChanged();
        }
    }

    public ICommand? NextCommand { get; }

    public ICommand? BackCommand { get; }
    #endregion

    #region Constructor
    /// <summary>
    /// Initialize runs last, after the state and lists are assigned. Every task it awaits is
    /// already completed, so it finishes synchronously before the constructor returns.
    /// </summary>
    public SslVpnOptionsStepControlVm(
        GuidedStateContextWrapper stateContextWrapper,
        IList<string> encryptionList,
        IList<string> hashList,
        CreateCommand<SslVpnOptionsStepControlVm> summaryStepNavigateCommand,
        CreateCommand certificatesStepNavigateCommand)
    {
        _guidedPageState = stateContextWrapper.GuidedPageState;
        _guidedStepsControlState = stateContextWrapper.GuidedStepsControlState;
        _openModalNavigator = stateContextWrapper.OpenErrorModalNavigator;

        _encryptionList = encryptionList;
        _hashList = hashList;

        NextCommand = summaryStepNavigateCommand.Invoke(this, ExceptionCallback);
        BackCommand = certificatesStepNavigateCommand.Invoke();

        Initialize();
    }

    /// <summary>
    /// Writes the backing fields directly rather than going through the setters, so loading an
    /// existing config neither sends values back to the state nor raises change events. Without a
    /// config, the third hash entry is selected through its setter, which does send Auth to the
    /// state; a list with fewer than three entries leaves no selection.
    /// </summary>
    private async void Initialize()
    {
        if (SslVpnConfig is not null)
        {
            await SetMtuValueValueTask(SslVpnConfig);
            await SetSelectedEncryptionItemValueTask(SslVpnConfig);
            await SetSelectedHashItemValueTask(SslVpnConfig);
            await SetRedirectGatewayValueTask(SslVpnConfig);
            await InitializeServerCertificate();
        }
        else if (_hashList is not null && _hashList.Count >= 3)
        {
            SelectedHashItem = _hashList[2];
        }
    }

    private Task InitializeServerCertificate()
    {
        // Only the exact, case-sensitive value server checks the box; an empty, null or any other
        // value leaves it false.
        string tlsRemoteCert = TryGetTlsRemoteCert();
        if (string.IsNullOrEmpty(tlsRemoteCert))
        {
            _isServerCertificate = false;
            return Task.CompletedTask;
        }

        if (tlsRemoteCert.Equals("server"))
        {
            _isServerCertificate = true;
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Guards each link of the chain, so a missing state, connection or config yields an empty
    /// string. A null RemoteCertTls can still pass through, and the caller's IsNullOrEmpty check
    /// covers it.
    /// </summary>
    private string TryGetTlsRemoteCert()
    {
        if (_guidedStepsControlState is null
            || _guidedStepsControlState.ConnectionCreationObject is null
            || _guidedStepsControlState.ConnectionCreationObject.SslVpnConfig is null)
        {
            return string.Empty;
        }

        return _guidedStepsControlState.ConnectionCreationObject.SslVpnConfig.RemoteCertTls;
    }

    /// <summary>
    /// Zero means the value is unset. LinkMtu is checked last, so it wins when both are set: TunMtu
    /// 1400 with LinkMtu 1450 gives link mode with 1450. When both are zero, the defaults true and
    /// 1500 remain.
    /// </summary>
    private ValueTask SetMtuValueValueTask(OVPNConfig ovpnConfig)
    {
        if (ovpnConfig.TunMtu != 0)
        {
            _isTunMtu = true;
            _mtuValue = ovpnConfig.TunMtu.ToString();
        }

        if (ovpnConfig.LinkMtu != 0)
        {
            _isTunMtu = false;
            _mtuValue = ovpnConfig.LinkMtu.ToString();
        }

        return ValueTask.CompletedTask;
    }

    private ValueTask SetSelectedEncryptionItemValueTask(OVPNConfig ovpnConfig)
    {
        // The stored cipher text becomes the selection; it is not checked against EncryptionList.
        _selectedEncryptionItem = ovpnConfig.Cipher;

        return ValueTask.CompletedTask;
    }

    private ValueTask SetSelectedHashItemValueTask(OVPNConfig ovpnConfig)
    {
        _selectedHashItem = ovpnConfig.Auth;

        return ValueTask.CompletedTask;
    }

    private ValueTask SetRedirectGatewayValueTask(OVPNConfig ovpnConfig)
    {
        // Only a stored value exactly equal to bool.TrueString (True) loads as on; any other text
        // loads as off.
        _redirectGateway = ovpnConfig.RedirectGateway.Equals(bool.TrueString);

        return ValueTask.CompletedTask;
    }
    #endregion

    #region Callbacks
    /// <summary>
    /// The error text comes from GetErrorString for a GuidedStepException and from Message
    /// otherwise. The error modal opens only after SetErrorAsync has completed.
    /// </summary>
    private async void ExceptionCallback(Exception ex)
    {
        if (ex is GuidedStepException gsex)
        {
            await _guidedPageState.SetErrorAsync(
                ErrorTypes.ERROR_FAILURE,
                gsex.Error.GetErrorString());
            _openModalNavigator.Navigate();
            return;
        }

        await _guidedPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
        _openModalNavigator.Navigate();
    }
    #endregion

    #region Dispose
    public override void Dispose()
    {
        base.Dispose();
    }
    #endregion


}
