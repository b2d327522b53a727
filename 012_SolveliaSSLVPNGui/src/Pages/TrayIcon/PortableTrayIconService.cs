/*
 * Manages the Windows Forms tray icon. On construction it loads the product icon and wires
 * double-click to open the main window and right-click to open the custom WPF context menu.
 * ShowTrayIcon subscribes to store events and makes the icon visible; DisposeTrayIcon undoes this,
 * disposes the menu's view model, closes the menu and disposes the icon. Connection changes swap
 * the icon image according to connection status. Connection changes and hiding the window can
 * raise balloon tips when popups are enabled and the main window is hidden. Icon loading failures
 * are caught and leave the icon empty.
 */
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Delegates;
using Solvelia.SSLVPN.Enumerations.Connection;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Win32.Kernel;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using static Solvelia.SSLVPN.Gui.Extensions.ApplicationResourceExtension;
using MessageBox = System.Windows.MessageBox;

namespace Solvelia.SSLVPN.Gui.Pages.TrayIcon
{
    public class PortableTrayIconService
    {
        /// <summary>
        /// Timeout in milliseconds passed to NotifyIcon.ShowBalloonTip.
        /// </summary>
        private const int MAX_DISPLAY_TIME = 3000;
        private readonly ILogger _logger;
        private readonly IAppSettingsHandler _appSettingsHandler;
        private readonly ApplicationStore _applicationStore;
        private readonly IConnectionStore _connectionStore;
        private readonly NotifyIcon _trayIcon;
        private readonly CustomTrayIconContextMenu _customContextMenu;
        /// <summary>
        /// The constructor creates the icon and its mouse handlers but not the store subscriptions,
        /// and the icon stays invisible until ShowTrayIcon runs.
        /// </summary>
        public PortableTrayIconService(ILoggerFactory loggerFactory, IAppSettingsHandler appSettingsHandler, ApplicationStore applicationStore, IConnectionStore connectionStore, CustomTrayIconContextMenu customTrayIconContextMenu)
        {
            _logger = loggerFactory.CreateLogger<PortableTrayIconService>();
            _applicationStore = applicationStore;
            _connectionStore = connectionStore;
            _appSettingsHandler = appSettingsHandler;
            _customContextMenu = customTrayIconContextMenu;

            _trayIcon = InitializeIcon(); 
            RegisterTrayIconEvents();
        }

        private void RegisterEvents()
        {
            _connectionStore.ConnectionsLoaded += OnConnectionsLoaded;
            _connectionStore.ConnectionChanged += OnConnectionStatusChanged;
            _applicationStore.MainWindowVisibilityChanged += OnMainWindowIsVisibleChanged;
        }

        private void UnregisterEvents()
        {
            _connectionStore.ConnectionsLoaded -= OnConnectionsLoaded;
            _connectionStore.ConnectionChanged -= OnConnectionStatusChanged;
            _applicationStore.MainWindowVisibilityChanged -= OnMainWindowIsVisibleChanged;
        }

        /// <summary>
        /// Runs on every visibility change, but the balloon appears only when the window has just
        /// become hidden and popups are enabled.
        /// </summary>
        private void OnMainWindowIsVisibleChanged()
        {
            if (_appSettingsHandler.Settings.Popup && !_applicationStore.WindowIsVisible)
            {
                ShowBallonTooltip("Solvelia VPN Client", GetString("TRAYICON_APP_HIDDEN"));
            }
        }

        private Task OnConnectionsLoaded()
        {
            // OnConnectionStatusChanged is already attached in RegisterEvents, so it is removed
            // before being attached again and each status change invokes it only once.
            // UnregisterEvents then removes that single attachment.
            _connectionStore.ConnectionChanged -= OnConnectionStatusChanged;
            _connectionStore.ConnectionChanged += OnConnectionStatusChanged;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Any status other than Connected or Disconnected maps to the failure text; the caller
        /// filters out Connecting before it gets here.
        /// </summary>
        private static string GetConnectionStatusString(ConnectionObject connectionObject)
        {
            if (connectionObject.Connection.Status == ConnectionStatus.Connected)
            {
                return GetString("TRAYICON_CONNECTION_CONNECTED");

            }
            else if (connectionObject.Connection.Status == ConnectionStatus.Disconnected)
            {
                return GetString("TRAYICON_CONNECTION_DISCONNECTED");
            }
            else
            {
                return GetString("TRAYICON_CONNECTION_FAILED");
            }
        }

        /// <summary>
        /// A balloon appears only when the connection context reports a status change and the
        /// status is not Connecting, while the icon is updated on every call, including Connecting.
        /// </summary>
        private Task OnConnectionStatusChanged(ConnectionObject connectionObject)
        {
            if (connectionObject.Connection.Context.StatusChanged && connectionObject.Connection.Status != ConnectionStatus.Connecting)
            {
                ShowBallonTooltip(connectionObject.Connection.Name, GetConnectionStatusString(connectionObject));
            }
            ChangeTrayIconIcon(connectionObject);
            return Task.CompletedTask;
        }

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

        /// <summary>
        /// The icon has no ContextMenuStrip because right-clicks open the custom WPF menu. If the
        /// resource cannot be loaded, the icon is left empty and the error is logged.
        /// </summary>
        [SuppressMessage("Reliability", "CA2000:Objekte verwerfen, bevor Bereich verloren geht", Justification = "Is being diposed in UniVpnTrayIconViewModel.Dispose()")]
        private NotifyIcon InitializeIcon()
        {
            NotifyIcon trayIcon = new()
            {
                Text = "Solvelia VPN Client",
                ContextMenuStrip = null
            };

            try
            {
                using Stream resource = ApplicationStore.GetResourceStream(new Uri(@"Properties\Icons\icon_product.ico", UriKind.Relative));
                trayIcon.Icon = new Icon(resource);
            }
            catch (Exception ex)
            {
                trayIcon.Icon = null;
                _logger.LogError(13002, "Failed initialize tray icon, exception: '{ex}'", ex.Message);
            }

            return trayIcon;
        }

        private void RegisterTrayIconEvents()
        {
            _trayIcon.DoubleClick += OnTrayIconDoubleClick;
            _trayIcon.MouseClick += OnTrayIconMouseClick;
        }

        /// <summary>
        /// Left and middle clicks are ignored; Activate gives the shown menu window focus.
        /// </summary>
        private void OnTrayIconMouseClick(object? sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
            {
                return;
            }

            try
            {
                _customContextMenu.Show();
                _customContextMenu.Activate();
            }
            catch (Exception ex)
            {
                _logger.LogError(13002, "Failed initialize tray icon, exception: '{ex}'", ex.Message);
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
                _logger.LogError(13002, "Failed initialize tray icon, exception: '{ex}'", ex.Message);
            }
        }

        /// <summary>
        /// If another connection is already connected, the icon is left as it is, so a second
        /// connection's status does not replace the connected one's icon. On error the icon is
        /// cleared and a warning is logged.
        /// </summary>
        private void ChangeTrayIconIcon(ConnectionObject connectionObject)
        {
            try
            {
                if (_connectionStore.AnotherConnectionAlreadyConnected(connectionObject.Connection))
                {
                    return;
                }

                _trayIcon.Icon = GetCurrentConnectionStatusIcon(connectionObject.Connection.Status);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(13002, "Error occured while closing application via tray icon, exception: '{ex}'", ex.Message);
                _trayIcon.Icon = null;
            }
        }

        /// <summary>
        /// Loads the file from the application resources under Properties\Icons, and any failure
        /// reaches the caller's catch.
        /// </summary>
        private static Icon GetIconFromRessource(string iconString)
        {
            using Stream resource = ApplicationStore.GetResourceStream(new Uri(@"Properties\Icons\" + iconString, UriKind.Relative));
            return new Icon(resource);
        }

        /// <summary>
        /// Example: Connecting maps to the connecting icon, and any unlisted status maps to the
        /// failed icon.
        /// </summary>
        private Icon GetCurrentConnectionStatusIcon(ConnectionStatus connectionStatus)
        {
            Icon icon = connectionStatus switch
            {
                ConnectionStatus.Connected => GetIconFromRessource("icon_connection_connected.ico"),
                ConnectionStatus.Disconnected => GetDisconnectIcon(),
                ConnectionStatus.Connecting => GetIconFromRessource("icon_connection_connecting.ico"),
                _ => GetIconFromRessource("icon_connection_failed.ico"),
            };
            return icon;
        }

        /// <summary>
        /// Dark mode selects the plain disconnected icon, and otherwise the gray one is used.
        /// </summary>
        private Icon GetDisconnectIcon()
        {
            if (KernelFactory.Create().ShouldSystemUseDarkMode())
            {
                return GetIconFromRessource("icon_connection_disconnected.ico");
            }
            return GetIconFromRessource("icon_connection_disconnected_gray.ico");
        }

        /// <summary>
        /// The balloon appears only when popups are enabled and the main window is hidden; title,
        /// text and icon type are set again before each balloon.
        /// </summary>
        private void ShowBallonTooltip(string value0, string value1)
        {
            if (_appSettingsHandler.Settings.Popup && _applicationStore.WindowIsVisible == false)
            {
                _trayIcon.BalloonTipTitle = value0;
                _trayIcon.BalloonTipText = value1;
                _trayIcon.BalloonTipIcon = ToolTipIcon.Info;
                _trayIcon.ShowBalloonTip(MAX_DISPLAY_TIME);
            }
        }

        /// <summary>
        /// Store events start driving the icon from here, and DisposeTrayIcon removes these
        /// subscriptions.
        /// </summary>
        public void ShowTrayIcon()
        {
            RegisterEvents();
            _trayIcon.Visible = true;
        }

        /// <summary>
        /// Store handlers are removed first so that no event touches the menu or icon while they
        /// are being closed and disposed.
        /// </summary>
        public void DisposeTrayIcon()
        {
            UnregisterEvents();
            if (_customContextMenu.DataContext is CustomTrayIconContextMenuVm customTrayIconVm)
            {
                customTrayIconVm.Dispose();
            }
            _customContextMenu.Close();

            _trayIcon.DoubleClick -= OnTrayIconDoubleClick;
            _trayIcon.MouseClick -= OnTrayIconMouseClick;
            _trayIcon.Icon = null;
            _trayIcon.Visible = false;
            _trayIcon.Dispose();
        }
    }
}
