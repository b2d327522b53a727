using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Local;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommandContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Win32.WLAN;

namespace Solvelia.SSLVPN.Gui.Commands.ContextMenu;

/// <summary>
/// Command to display the exclude SSID modal for a <see cref="Connection"/>.
/// </summary>
internal class ContextExcludeSSIDCommand : BaseCommandAsync
{
    private readonly ConnectionObject? _connectionObject;
    private readonly ApplicationStore _applicationStore;
    private readonly VmBase _vmbase;
    private readonly INavigator _homePageNavigator;
    private readonly IParameterNavigator<ConnectionObject?> _locationWarningNavigator;
    private readonly IParameterNavigator<ConnectionObject?> _modalNavigator;
    private readonly bool _showWarning;
    private readonly IWlanService _wlan;

    /// <summary>
    /// Command to display the exclude SSID modal for a <see cref="Connection"/>.
    /// </summary>
    /// <param name="applicationStore">A convienent state store.</param>
    /// <param name="homePageCommandContexMenuContextWrapper">The context wrapper for the context menu.</param>
    /// <param name="homePageCommandExcludeNavigationContextWrapper">The context wrapper for exclude SSID navigation.</param>
    /// <param name="executingException">The action delegate that is called on exception.</param>
    /// <param name="showWarning">Indicates whether a warning should be showm to a user, that he needs to
    /// activate the location service(GPS-Positioning) on his windows device.</param>
    public ContextExcludeSSIDCommand(ApplicationStore applicationStore, HomePageCommandContexMenuContextWrapper homePageCommandContexMenuContextWrapper, HomePageCommandExcludeNavigationContextWrapper homePageCommandExcludeNavigationContextWrapper, Action<Exception> executingException, bool showWarning)
        : base(executingException)
    {
        _connectionObject = homePageCommandContexMenuContextWrapper.ConnectionObject;
        _applicationStore = applicationStore;
        _vmbase = homePageCommandContexMenuContextWrapper.VmBase;
        _homePageNavigator = homePageCommandExcludeNavigationContextWrapper.HomePageNavigator;
        _modalNavigator = homePageCommandExcludeNavigationContextWrapper.ModalNavigator;
        _locationWarningNavigator = homePageCommandExcludeNavigationContextWrapper.LocationWarningNavigator;
        _showWarning = showWarning;
        // The WLAN service is made once per command instance, not on each run.
        _wlan = WlanFactory.Create(null);
    }

    /// <inheritdoc/>
    protected override async Task ExecuteAsync(object? parameter)
    {
        if (_connectionObject == null)
        {
            throw new ArgumentException("Failed connect, connections was (null)");
        }

        // A collapsed window is expanded first, so the modal that follows is visible.
        if (_applicationStore.IsCollapsed)
        {
            await _applicationStore.SetCollapsedStateAsync(false);
            await _applicationStore.ExpandApplicationAsync();
        }

        _homePageNavigator.Navigate();
        // The menu closes only after the null check, so a null connection leaves it open.
        _vmbase.ContextMenuIsOpen = false;

        // check if location service is deactivated.
        if (_showWarning && WindowsVersion.IsWindows11() && string.IsNullOrEmpty(_wlan.GetConnectedWLANSSID()))
        {
            _locationWarningNavigator.Navigate(_connectionObject);
        }
        else
        {
            _modalNavigator.Navigate(_connectionObject);
        }
    }
}
