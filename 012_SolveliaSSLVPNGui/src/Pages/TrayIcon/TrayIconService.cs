/*
 * Runs the Windows Forms notification area icon. It loads the product icon when constructed, swaps
 * the icon as connections change state, sets the hover text from the cloud status, and shows
 * balloon notices while the main window is hidden. Mouse handlers are attached in the constructor,
 * but store and handler subscriptions are attached only by ShowTrayIcon, so ShowTrayIcon must come
 * before any notices and DisposeTrayIcon last. The connection change subscription is added later
 * still, when the connection store reports that its connections are loaded. Right click opens a
 * custom context menu and double click shows the main window.
 */
using System.IO;
using System.Windows;
using System.Windows.Forms;

using Microsoft.Extensions.Logging;

using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Enumerations.Cloud;
using Solvelia.SSLVPN.Enumerations.Connection;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Win32.Kernel;

namespace Solvelia.SSLVPN.Gui.Pages.TrayIcon;

public class TrayIconService
{
    private readonly ILogger _logger;
    private readonly IAppFunctionsHandler _appFunctionsHandler;
    private readonly IAppSettingsHandler _appSettingsHandler;
    private readonly ApplicationStore _applicationStore;
    private readonly IConnectionStore _connectionStore;
    private readonly IAsyncPipeHandler _asyncPipeHandler;
    private readonly NotifyIcon _trayIcon;
    private readonly CustomTrayIconContextMenu _customContextMenu;

    /// <summary>
    /// Timeout passed to ShowBalloonTip, in milliseconds (3000 = 3 seconds).
    /// </summary>
    private const int MAX_DISPLAY_TIME = 3000;

    /// <summary>
    /// Last cloud status received. ChangeTrayIconText reads it, including when it is called because
    /// app settings changed.
    /// </summary>
    private CloudStatus _cloudStatus;

    public TrayIconService(ILoggerFactory loggerFactory,
                           IAppSettingsHandler appSettingsHandler,
                           IAppFunctionsHandler appFunctionsHandler,
                           ApplicationStore applicationStore,
                           IConnectionStore connectionStore,
                           IAsyncPipeHandler asyncPipeHandler,
                           CustomTrayIconContextMenu customTrayIconContextMenu)
    {
        _logger = loggerFactory.CreateLogger<TrayIconService>();
        _appFunctionsHandler = appFunctionsHandler;
        _applicationStore = applicationStore;
        _connectionStore = connectionStore;
        _asyncPipeHandler = asyncPipeHandler;
        _appSettingsHandler = appSettingsHandler;
        _customContextMenu = customTrayIconContextMenu;
        _trayIcon = InitializeIcon();
        RegisterTrayIconEvents();
    }

    /// <summary>
    /// Called from ShowTrayIcon rather than from the constructor, so none of these handlers run
    /// before the icon is shown.
    /// </summary>
    private void RegisterEvents()
    {
        _connectionStore.ConnectionsLoaded += OnConnectionsLoaded;
        _appFunctionsHandler.CloudStatusChanged += OnCloudStatusChanged;
        _applicationStore.MainWindowVisibilityChanged += OnMainWindowIsVisibleChanged;
        _asyncPipeHandler.DisconnectedEvent += OnDisconnectedEvent;
        _appSettingsHandler.AppSettingsChanged += AppSettingsChanged;
    }

    private void UnregisterEvents()
    {
        _connectionStore.ConnectionsLoaded -= OnConnectionsLoaded;
        // Removed here even though RegisterEvents never adds it, because OnConnectionsLoaded
        // attaches it.
        _connectionStore.ConnectionChanged -= OnConnectionStatusChanged;
        _appFunctionsHandler.CloudStatusChanged -= OnCloudStatusChanged;
        _applicationStore.MainWindowVisibilityChanged -= OnMainWindowIsVisibleChanged;
        _asyncPipeHandler.DisconnectedEvent -= OnDisconnectedEvent;
        _appSettingsHandler.AppSettingsChanged -= AppSettingsChanged;
    }

    private void AppSettingsChanged()
    {
        ChangeTrayIconText();
    }

    private void OnMainWindowIsVisibleChanged()
    {
        // A notice is posted when popups are enabled and the window has just become hidden;
        // ShowBallonTooltip checks the same condition again.
        if (_appSettingsHandler.Settings.Popup && _applicationStore.WindowIsVisible == false)
        {
            ShowBallonTooltip("Solvelia VPN Client", "TRAYICON_APP_HIDDEN".GetString());
        }
    }

    private Task OnConnectionsLoaded()
    {
        // The connection-change handler is attached only once connections are loaded. It is
        // removed first, so a second load event does not attach it again and show each notice twice.
        _connectionStore.ConnectionChanged -= OnConnectionStatusChanged;
        _connectionStore.ConnectionChanged += OnConnectionStatusChanged;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Any status other than Connected or Disconnected gives the failed text.
    /// OnConnectionStatusChanged filters out Connecting before calling this.
    /// </summary>
    private static string GetConnectionStatusString(ConnectionObject connectionObject)
    {
        if (connectionObject.Connection.Status == ConnectionStatus.Connected)
        {
            return "TRAYICON_CONNECTION_CONNECTED".GetString();
        }
        else if (connectionObject.Connection.Status == ConnectionStatus.Disconnected)
        {
            return "TRAYICON_CONNECTION_DISCONNECTED".GetString();
        }

        return "TRAYICON_CONNECTION_FAILED".GetString();
    }

    private Task OnConnectionStatusChanged(ConnectionObject connectionObject)
    {
        // A notice needs the context to report a status change and a status other than Connecting.
        // The icon is updated in every case.
        if (connectionObject.Connection.Context.StatusChanged && connectionObject.Connection.Status != ConnectionStatus.Connecting)
        {
            ShowBallonTooltip(connectionObject.Connection.Name, GetConnectionStatusString(connectionObject));
        }

        ChangeTrayIconIcon(connectionObject);
        return Task.CompletedTask;
    }

    private void OnCloudStatusChanged(CloudConnectionArgs args)
    {
        _cloudStatus = args.ConnectionInformations.Status;
        ChangeTrayIconText();
    }

    private void ChangeTrayIconText()
    {
        // CONNECTED and DATA_RECEIVED share the connected text. Any status other than DISCONNECTED
        // leaves the current text unchanged.
        if (_cloudStatus == CloudStatus.CONNECTED || _cloudStatus == CloudStatus.DATA_RECEIVED)
        {
            _trayIcon.Text = "TRAYICON_CLOUD_CONNECTED".GetString();
        }
        else if (_cloudStatus == CloudStatus.DISCONNECTED)
        {
            _trayIcon.Text = "TRAYICON_CLOUD_DISCONNECTED".GetString();
        }
    }

    /// <summary>
    /// A pipe disconnect forces the disconnected icon; if loading that icon throws, the icon is
    /// cleared instead.
    /// </summary>
    private void OnDisconnectedEvent(object? sender, EventArgs e)
    {
        try
        {
            _trayIcon.Icon = GetCurrentConnectionStatusIcon(ConnectionStatus.Disconnected);
        }
        catch (Exception)
        {
            _trayIcon.Icon = null;
        }
    }

    private NotifyIcon InitializeIcon()
    {
        NotifyIcon notifyIcon = new NotifyIcon()
        {
            Text = "Solvelia VPN Client",
            ContextMenuStrip = null,
        };

        try
        {
            // The path is relative to the application resources. If loading fails, the icon is
            // left empty and the message is logged, so construction still completes.
            using (Stream iconStream = ApplicationStore.GetResourceStream(new Uri("Properties\\Icons\\icon_product.ico", UriKind.Relative)))
            {
                notifyIcon.Icon = new System.Drawing.Icon(iconStream);
            }
        }
        catch (Exception ex)
        {
            notifyIcon.Icon = null;
            _logger.LogError("{ex}", ex.Message);
        }

        return notifyIcon;
    }

    private void RegisterTrayIconEvents()
    {
        _trayIcon.DoubleClick += OnTrayIconDoubleClick;
        _trayIcon.MouseClick += OnTrayIconMouseClick;
    }

    private void OnTrayIconMouseClick(object? sender, MouseEventArgs e)
    {
        // Only right clicks open the menu, which is shown and then activated.
        if (e.Button != MouseButtons.Right) return;

        try
        {
            _customContextMenu.Show();
            _customContextMenu.Activate();
        }
        catch (Exception ex)
        {
            _logger.LogError("{ex}", ex.Message);
        }
    }

    private void OnTrayIconDoubleClick(object? sender, EventArgs e)
    {
        try
        {
            _applicationStore.ShowMainWindow();
        }
        catch (Exception ex)
        {
            _logger.LogError("{ex}", ex.Message);
        }
    }

    private void ChangeTrayIconIcon(ConnectionObject connectionObject)
    {
        try
        {
            // Skips the update when the store reports another connection already connected, so the
            // icon set for that connection stays.
            if (_connectionStore.AnotherConnectionAlreadyConnected(connectionObject.Connection)) return;
            _trayIcon.Icon = GetCurrentConnectionStatusIcon(connectionObject.Connection.Status);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(13002, "Error occured while closing application via tray icon, exception: '{ex}'", ex.Message);
            _trayIcon.Icon = null;
        }
    }

    private static System.Drawing.Icon GetIconFromRessource(string iconString)
    {
        using (Stream iconStream = ApplicationStore.GetResourceStream(new Uri("Properties\\Icons\\" + iconString, UriKind.Relative)))
        {
            return new System.Drawing.Icon(iconStream);
        }
    }

    private System.Drawing.Icon GetCurrentConnectionStatusIcon(ConnectionStatus connectionStatus)
    {
        System.Drawing.Icon icon;

        // Connected and Connecting have their own icons, Disconnected depends on the theme, and
        // every other status falls to the failed icon.
        switch (connectionStatus)
        {
            case ConnectionStatus.Connected:
                icon = GetIconFromRessource("icon_connection_connected.ico");
                break;
            case ConnectionStatus.Disconnected:
                icon = GetDisconnectIcon();
                break;
            case ConnectionStatus.Connecting:
                icon = GetIconFromRessource("icon_connection_connecting.ico");
                break;
            default:
                icon = GetIconFromRessource("icon_connection_failed.ico");
                break;
        }

        return icon;
    }

    private System.Drawing.Icon GetDisconnectIcon()
    {
        // Dark mode uses the regular disconnected icon and light mode uses the gray one.
        if (KernelFactory.Create().ShouldSystemUseDarkMode())
        {
            return GetIconFromRessource("icon_connection_disconnected.ico");
        }
        else
        {
            return GetIconFromRessource("icon_connection_disconnected_gray.ico");
        }
    }

    private void ShowBallonTooltip(string value0, string value1)
    {
        // Balloons appear only when popups are enabled in settings and the main window is not
        // visible.
        if (_appSettingsHandler.Settings.Popup && _applicationStore.WindowIsVisible == false)
        {
            _trayIcon.BalloonTipTitle = value0;
            _trayIcon.BalloonTipText = value1;
            _trayIcon.BalloonTipIcon = ToolTipIcon.Info;
            _trayIcon.ShowBalloonTip(MAX_DISPLAY_TIME);
        }
    }

    public void ShowTrayIcon()
    {
        // Subscriptions are attached before the icon becomes visible.
        RegisterEvents();
        _trayIcon.Visible = true;
    }

    public void DisposeTrayIcon()
    {
        // Tear-down order: store subscriptions, the menu's view model and window, the mouse
        // handlers, and finally the icon is cleared, hidden and disposed.
        UnregisterEvents();
        (_customContextMenu.DataContext as CustomTrayIconContextMenuVm)?.Dispose();
        _customContextMenu.Close();
        _trayIcon.DoubleClick -= OnTrayIconDoubleClick;
        _trayIcon.MouseClick -= OnTrayIconMouseClick;
        _trayIcon.Icon = null;
        _trayIcon.Visible = false;
        _trayIcon.Dispose();
    }
}
