/*
 * Backs the Wg options step: address, MTU, listen port and keepalive are read from and written to
 * the WgConfig of the NewConnection inherited from GuidedStepsBaseVm. Each setter goes through an
 * Add* method that writes only when that config exists; otherwise it records an error on the page
 * state and opens the error modal. Next is enabled once an address is present. A separate command
 * is built for the DNS server collection type.
 */
using System;
using System.Windows.Input;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.GuidedContextWrappers;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Pages.Guided.OptionsStep;

internal class WgOptionsStepControlVm : GuidedStepsBaseVm
{
    #region Properties
    /// <summary>
    /// Depends only on the address; MTU, port and keepalive may stay empty.
    /// </summary>
    public bool NextCommandIsEnabled => !string.IsNullOrEmpty(IpAddress);

    public string IpAddress
    {
        // All four getters show empty text when no WgConfig exists, so the fields appear blank.
        get => NewConnection.WgConfig?.Address ?? string.Empty;
        set => AddIpAddress(value);
    }

    public string Mtu
    {
        get => NewConnection.WgConfig?.MTU ?? string.Empty;
        set => AddMtu(value);
    }

    public string ListenPort
    {
        get => NewConnection.WgConfig?.ListenPort ?? string.Empty;
        set => AddListenPort(value);
    }

    public string PersistentKeepalive
    {
        get => NewConnection.WgConfig?.PersistentKeepalive ?? string.Empty;
        set => AddPersistenKeepalive(value);
    }

    /// <summary>
    /// ServerCollection comes from the base class; the viewer shows once it holds at least one
    /// server.
    /// </summary>
    public bool DnsServerViewerIsVisible => ServerCollection.Count > 0;

    public ICommand AddDnsServerCommand { get; }

    public ICommand? NextCommand { get; }

    public ICommand? BackCommand { get; }
    #endregion
    #region Constructor
    /// <summary>
    /// The state, navigator and item factory are passed to the base class. The DNS command is
    /// created for ServerCollectionTypes.DnsServers with the inherited ExceptionCallback.
    /// </summary>
    public WgOptionsStepControlVm(
        GuidedStateContextWrapper stateContextWrapper,
        Func<RemoteServer, ServerCollectionTypes, GuidedServerCollectionItemControlVm> createGuidedServerCollectionItemControlVm,
        CreateCommand<ServerCollectionTypes> createOpenGuidedServerCollectionCommand,
        CreateCommand<WgOptionsStepControlVm> wgSummaryStepCommand,
        CreateCommand wgCertificatsStepCommand)
        : base(stateContextWrapper.GuidedPageState,
            stateContextWrapper.GuidedStepsControlState,
            stateContextWrapper.OpenErrorModalNavigator,
            createGuidedServerCollectionItemControlVm)
    {
        AddDnsServerCommand = createOpenGuidedServerCollectionCommand.Invoke(ServerCollectionTypes.DnsServers, ExceptionCallback);

        NextCommand = wgSummaryStepCommand.Invoke(this, ExceptionCallback);
        BackCommand = wgCertificatsStepCommand.Invoke();
    }

    /// <summary>
    /// Runs as async void from the property setter, so the setter returns at the first await. The
    /// value is stored unchecked, including empty text, and NextCommandIsEnabled is raised because
    /// it reads this field. Without a WgConfig the value is dropped, the error text comes from the
    /// GUIDED_NULL_WG_CONFIGURATION resource, and the modal opens after the error is stored.
    /// </summary>
    private async void AddIpAddress(string value)
    {
        if (NewConnection.WgConfig is not null)
        {
            NewConnection.WgConfig.Address = value;
            OnPropertyChanged("IpAddress");
            OnPropertyChanged("NextCommandIsEnabled");
        }
        else
        {
            await _guidedPageState.SetErrorAsync(
                ErrorTypes.ERROR_FAILURE,
                ApplicationResourceExtension.GetString("GUIDED_NULL_WG_CONFIGURATION"));
            _openErrorModalnavigator.Navigate();
        }
    }

    /// <summary>
    /// Follows the same pattern as AddIpAddress but raises only Mtu, because Next does not depend
    /// on this value.
    /// </summary>
    private async void AddMtu(string value)
    {
        if (NewConnection.WgConfig is not null)
        {
            NewConnection.WgConfig.MTU = value;
            OnPropertyChanged("Mtu");
        }
        else
        {
            await _guidedPageState.SetErrorAsync(
                ErrorTypes.ERROR_FAILURE,
                ApplicationResourceExtension.GetString("GUIDED_NULL_WG_CONFIGURATION"));
            _openErrorModalnavigator.Navigate();
        }
    }

    /// <summary>
    /// Same store-or-report pattern; only ListenPort is raised.
    /// </summary>
    private async void AddListenPort(string value)
    {
        if (NewConnection.WgConfig is not null)
        {
            NewConnection.WgConfig.ListenPort = value;
            OnPropertyChanged("ListenPort");
        }
        else
        {
            await _guidedPageState.SetErrorAsync(
                ErrorTypes.ERROR_FAILURE,
                ApplicationResourceExtension.GetString("GUIDED_NULL_WG_CONFIGURATION"));
            _openErrorModalnavigator.Navigate();
        }
    }

    /// <summary>
    /// Same store-or-report pattern; only PersistentKeepalive is raised.
    /// </summary>
    private async void AddPersistenKeepalive(string value)
    {
        if (NewConnection.WgConfig is not null)
        {
            NewConnection.WgConfig.PersistentKeepalive = value;
            OnPropertyChanged("PersistentKeepalive");
        }
        else
        {
            await _guidedPageState.SetErrorAsync(
                ErrorTypes.ERROR_FAILURE,
                ApplicationResourceExtension.GetString("GUIDED_NULL_WG_CONFIGURATION"));
            _openErrorModalnavigator.Navigate();
        }
    }
    #endregion

    #region Dispose
    public override void Dispose()
    {
        base.Dispose();
    }
    #endregion
}
