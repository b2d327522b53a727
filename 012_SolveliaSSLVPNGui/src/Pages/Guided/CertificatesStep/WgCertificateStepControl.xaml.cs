/*
 * Guided setup step in which the user either autogenerates keys or enters a private key, with a
 * public key and optional preshared key. The view attaches clipboard handling to the private key
 * box on load. The view model writes each entered key straight into the shared
 * ConnectionCreationObject, and into its WgConfig when one exists, and recomputes whether Next is
 * enabled. The next command receives this view model. Failures go to ExceptionCallback, which sets
 * an error on the guided page state and opens the error modal.
 */
using System.Security;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Exceptions;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.GuidedContextWrappers;
using Solvelia.SSLVPN.Gui.Inputs;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Utilities;
using System.Windows.Input;

namespace Solvelia.SSLVPN.Gui.Pages.Guided.CertificatesStep;

public partial class WgCertificateStepControl: UserControl
{
    public WgCertificateStepControl()
    {
        InitializeComponent();
        RegisterEvents();
    }

    private void RegisterEvents()
    {
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    private void UnregisterEvents()
    {
        Loaded -= OnLoaded;
        Unloaded -= OnUnloaded;
    }
    
    /// <summary>
    /// Only the private key box is attached here, while unload detaches all three boxes.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        PrivateKeyBox?.AttachClipboardHandling();
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        UnregisterEvents();

        PrivateKeyBox?.DetachClipboardHandling();
        PresharedKeyBox?.DetachClipboardHandling();
        PublicKeyBox?.DetachClipboardHandling();
    }
}

internal class WgCertificateStepControlVm : VmBase
{
    private readonly GuidedPageState _guidedPageState;
    private readonly GuidedStepsControlState _guidedStepsControlState;
    private readonly INavigator _openModalNavigator;

    public WgCertificateStepControlVm(GuidedStateContextWrapper stateContextWrapper, CreateCommand<WgCertificateStepControlVm> optionsStepNavigateCommand, CreateCommand wgRemoteHostStepNavigateCommand)
    {
        _guidedPageState = stateContextWrapper.GuidedPageState;
        _guidedStepsControlState = stateContextWrapper.GuidedStepsControlState;
        _openModalNavigator = stateContextWrapper.OpenErrorModalNavigator;
        // The next command gets this view model and the error callback; the back command is built
        // without arguments.
        NextCommand = optionsStepNavigateCommand.Invoke(this, ExceptionCallback);
        BackCommand = wgRemoteHostStepNavigateCommand.Invoke();
    }

    /// <summary>
    /// A GuidedStepException takes its text from its Error value through GetErrorString, and any
    /// other exception uses Message; both cases then open the same modal after the error is stored.
    /// </summary>
    private async void ExceptionCallback(Exception ex)
    {
        switch (ex)
        {
            case GuidedStepException error:
                await _guidedPageState.SetErrorAsync(errorType: ErrorTypes.ERROR_FAILURE, message: error.Error.GetErrorString());
                _openModalNavigator.Navigate();
                break;
            default:
                await _guidedPageState.SetErrorAsync(errorType: ErrorTypes.ERROR_FAILURE, message: ex.Message);
                _openModalNavigator.Navigate();
                break;
        }
    }
    
    /// <summary>
    /// Toggling changes which keys NextCommandIsEnabled requires, so that property is re-raised
    /// too.
    /// </summary>
    public bool IsAutogenerateKeys
    {
        get => _isAutogenerateKeys;
        set
        {
            _isAutogenerateKeys = value;
            OnPropertyChanged(nameof(IsAutogenerateKeys));
            OnPropertyChanged(nameof(NextCommandIsEnabled));
        }
    }
    
    public SecureString PrivateKey
    {
        get => _privateKey;
        set
        {
            _privateKey = value;
            // A copy is stored, so clearing this view model's SecureString in Dispose leaves the
            // creation object's key intact.
            _guidedStepsControlState.ConnectionCreationObject.PrivateKey = _privateKey.Copy();
            OnPropertyChanged(nameof(PrivateKey));
            OnPropertyChanged(nameof(NextCommandIsEnabled));
        }
    }
    
    public string PublicKey
    {
        get => _publicKey;
        set
        {
            _publicKey = value;
            // The public key is kept both as a SecureString on the creation object and, when
            // WgConfig exists, as plain text in its Cert.
            _guidedStepsControlState.ConnectionCreationObject.PublicKey = _publicKey.ConvertToSecureString();

            // When WgConfig is null, only the SecureString is updated; a WgConfig created later
            // does not receive this value from here.
            if (_guidedStepsControlState.ConnectionCreationObject.WgConfig != null)
            {
                _guidedStepsControlState.ConnectionCreationObject.WgConfig.Cert = _publicKey;
            }
            OnPropertyChanged(nameof(PublicKey));
            OnPropertyChanged(nameof(NextCommandIsEnabled));
        }
    }
    
    public string PresharedKey
    {
        get => _presharedKey;
        set
        {
            _presharedKey = value;
            // The preshared key is written into the creation object's RootCa field.
            _guidedStepsControlState.ConnectionCreationObject.RootCa = _presharedKey.ConvertToSecureString();
            
            if (_guidedStepsControlState.ConnectionCreationObject.WgConfig != null)
            {
                _guidedStepsControlState.ConnectionCreationObject.WgConfig.PresharedKey = _presharedKey;    
            }
            // The preshared key does not affect NextCommandIsEnabled, so only its own change is
            // raised.
            OnPropertyChanged(nameof(PresharedKey));
        }
    }
    
    /// <summary>
    /// With autogeneration on, only the public key counts: a 3-character public key enables Next
    /// even with an empty private key. With autogeneration off, the same input stays disabled until
    /// the private key has at least one character.
    /// </summary>
    public bool NextCommandIsEnabled => IsAutogenerateKeys
        ? PublicKey.Length > 0
        : PrivateKey.Length > 0 && PublicKey.Length > 0;
    
    public ICommand NextCommand { get; }
    public ICommand BackCommand { get; }

    #region Fields

    /// <summary>
    /// Starts true, so at first only a public key is required.
    /// </summary>
    private bool _isAutogenerateKeys = true;
    private SecureString _privateKey = new();
    private string _publicKey = string.Empty;
    private string _presharedKey = string.Empty;

    #endregion

    #region IDisposable implementation

    public override void Dispose()
    {
        // Clear empties the contents but does not dispose the SecureString; the copy held by the
        // creation object is untouched.
        PrivateKey.Clear();
        base.Dispose();
    }

    #endregion
}
