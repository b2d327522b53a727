/*
 * Application-wide store for the WPF client. It holds app and system settings, the active profile,
 * updater and cloud status, the device's public IP and the collapsed and portable modes, and
 * signals each change through a parameterless event so subscribers re-read the matching property.
 * It also shows, hides, repositions and shuts down the main window through
 * System.Windows.Application.Current. New settings pass through UpdateSettings, which applies
 * language and theme before swapping the object in, and setting a profile can override both
 * settings objects.
 */
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories;
using Solvelia.SSLVPN.Models.Cloud;
using Solvelia.SSLVPN.Models.Settings;
using Solvelia.SSLVPN.Profiles;
using Solvelia.SSLVPN.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Gui.Stores
{
    public class ApplicationStore
    {
        /// <summary>
        /// Raises LeftMenuIsOpenChanged on every assignment, even when the value does not change.
        /// </summary>
        public bool LeftMenuIsOpen
        {
            get => _leftMenuIsOpen;
            set
            {
                _leftMenuIsOpen = value;
                LeftMenuIsOpenChanged?.Invoke();
            }
        }

        public Dictionary<GeometryTypes, Func<ConnectionObject, bool>> FlagConditions => _flagConditions;

        /// <summary>
        /// In collapsed mode the range is 0 to 260.411, the collapsed application width; otherwise
        /// it is 40 to 152.
        /// </summary>
        public double MinMenuWidth => _isCollapsed ? 0 : 40;

        public double MaxMenuWidth => _isCollapsed ? 260.411 : 152;

        public event Action MainWindowVisibilityChanged;

        public event Action LeftMenuIsOpenChanged;

        public event Action UpdaterStatusChanged;

        public event Action UpdateCanceled;

        public event Action AppSettingsChanged;

        public event Action SystemSettingsChanged;

        public event Action ApplicationWidthChanged;

        public event Action CloudStatusChanged;

        public event Action ShowBlockShutdownDialog;

        public event Action DevicePublicIPChanged;

        public UpdaterStatusArgs UpdateStatus => _updateStatusArgs;

        public bool IsUpdateCanceled => _updateCanceled;

        public AppSettings Settings => _appSettings;

        public SystemSettings SystemSettings => _systemSettings;

        public Restrictions Restrictions => _profile?.Restrictions;

        public ProfileSettings ProfileSettings => _profile?.Settings;

        public string ProfileName => _profile?.Name ?? string.Empty;

        public bool IsCollapsed => _isCollapsed;

        /// <summary>
        /// Reads _isCollapsed, which SetCollapsedStateAsync and InitializeSettingsAsync change
        /// without raising ApplicationWidthChanged; only CollapseApplicationAsync and
        /// ExpandApplicationAsync raise it.
        /// </summary>
        public double ApplicationWidth => _isCollapsed ? COLLAPSED_APPLICATION_WIDTH : NORMALE_APPLICATION_WIDTH;

        public CloudConnection CloudStatus => _cloudStatus;

        public bool WindowIsVisible => GetWindowState();

        public string DevicePublicIP => _devicePublicIP;

        public bool IsPortable => _isPortable;

        /// <summary>
        /// Runs through the Lazy in GetPublicIPAsync. Awaiting Dispatcher.Yield queues the rest on
        /// the current thread's dispatcher before DevicePublicIPChanged is raised.
        /// </summary>
        private async Task FetchPublicIPAsync()
        {
            _devicePublicIP = await IpAddressUtility.GetPublicIPAsync();
            await System.Windows.Threading.Dispatcher.Yield();

            DevicePublicIPChanged?.Invoke();
        }

        /// <summary>
        /// Returns false when there is no main window or the access throws, for example when called
        /// off the UI thread, where WPF rejects MainWindow access.
        /// </summary>
        private static bool GetWindowState()
        {
            try
            {
                return System.Windows.Application.Current.MainWindow?.IsVisible ?? false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Language comes from the new settings, and the theme call runs on the old settings object
        /// with the new one as argument; _appSettings is replaced and AppSettingsChanged raised
        /// only after both awaits finish.
        /// </summary>
        private async ValueTask UpdateSettings(AppSettings newAppSettings)
        {
            await newAppSettings.SetLanguageAsync();
            await _appSettings.SetApplicationThemeAsync(newAppSettings);

            _appSettings = newAppSettings;

            AppSettingsChanged?.Invoke();
        }
        #region Methods

        private readonly Dictionary<GeometryTypes, Func<ConnectionObject, bool>> _flagConditions = CollectionFactory.CreateFlagConditions();

        private Lazy<Task> _lazyIpTask;

        private AppSettings _appSettings = new();

        private SystemSettings _systemSettings = new();

        private CloudConnection _cloudStatus;

        private const double NORMALE_APPLICATION_WIDTH = 800D;

        private const double COLLAPSED_APPLICATION_WIDTH = 260.411D;

        private Profile _profile;

        private UpdaterStatusArgs _updateStatusArgs;

        private bool _updateCanceled;

        private bool _isCollapsed;

        private string _devicePublicIP = string.Empty;

        private bool _isPortable;

        private bool _leftMenuIsOpen;

        public Task GetPublicIPAsync()
        {
            // ExecutionAndPublication makes concurrent callers share one FetchPublicIPAsync task,
            // and later calls get the same task back, finished or faulted, without fetching again.
            _lazyIpTask ??= new Lazy<Task>(FetchPublicIPAsync, LazyThreadSafetyMode.ExecutionAndPublication);

            try
            {
                return _lazyIpTask.Value;
            }
            catch
            {
                // Reached only if FetchPublicIPAsync throws before its first await; the Lazy would
                // keep rethrowing that exception, so it is dropped to let the next call retry.
                _lazyIpTask = null;

                return Task.CompletedTask;
            }
        }

        public Task SetUpdateStatusAsync(UpdaterStatusArgs updaterStatusArgs)
        {
            _updateStatusArgs = updaterStatusArgs;
            UpdaterStatusChanged?.Invoke();

            return Task.CompletedTask;
        }

        public void SetUpdateCanceled()
        {
            _updateCanceled = true;
            UpdateCanceled?.Invoke();
        }

        public void CloseApplication(bool anyConnected)
        {
            // With BlockShutdown on and any connection active, subscribers are asked to show the
            // dialog and the application keeps running; otherwise WPF shuts down at once.
            if (_appSettings.BlockShutdown & anyConnected)
            {
                ShowBlockShutdownDialog?.Invoke();
            }
            else
            {
                System.Windows.Application.Current.Shutdown();
            }
        }

        public void ShowMainWindow()
        {
            // Dispatcher.Invoke runs Show and Activate on the UI thread and blocks until they
            // finish; the event is then raised on the calling thread.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                System.Windows.Application.Current.MainWindow.Show();
                System.Windows.Application.Current.MainWindow.Activate();
            });

            MainWindowVisibilityChanged?.Invoke();
        }

        public static Stream GetResourceStream(Uri uri)
        {
            return System.Windows.Application.GetResourceStream(uri).Stream;
        }

        public async ValueTask SetSettingsAsync(AppSettings appSettings)
        {
            await UpdateSettings(appSettings);
        }

        /// <summary>
        /// Startup counterpart of SetSettingsAsync: it also sets collapsed mode from
        /// StartMinimalGui and applies language and theme, but raises no AppSettingsChanged, so
        /// earlier subscribers are not told.
        /// </summary>
        public async Task InitializeSettingsAsync(AppSettings appSettings)
        {
            _isCollapsed = appSettings.StartMinimalGui;

            await appSettings.SetLanguageAsync();
            await _appSettings.SetApplicationThemeAsync(appSettings);

            _appSettings = appSettings;
        }

        /// <summary>
        /// A null argument is ignored and raises nothing.
        /// </summary>
        public ValueTask SetSystemSettings(SystemSettings systemSettings)
        {
            if (systemSettings != null)
            {
                _systemSettings = systemSettings;
                SystemSettingsChanged?.Invoke();
            }

            return ValueTask.CompletedTask;
        }

        public void HideApplication()
        {
            try
            {
                System.Windows.Application.Current.MainWindow.Hide();
                MainWindowVisibilityChanged?.Invoke();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Closes the left menu, announces the width change, then moves the window; _isCollapsed is
        /// not changed here, so it has to be set first for subscribers to read the new
        /// ApplicationWidth.
        /// </summary>
        public async Task CollapseApplicationAsync()
        {
            LeftMenuIsOpen = false;

            ApplicationWidthChanged?.Invoke();
            await System.Windows.Application.Current.MainWindow.CalculateRightBottomWindowAsync();
        }

        public async Task ExpandApplicationAsync()
        {
            LeftMenuIsOpen = false;

            ApplicationWidthChanged?.Invoke();
            await System.Windows.Application.Current.MainWindow.CalculateCenteredWindowAsync();
        }

        public ValueTask SetCloudStatus(CloudConnectionArgs cloudConnectionArgs)
        {
            _cloudStatus = cloudConnectionArgs.ToCloudConnection();

            CloudStatusChanged?.Invoke();

            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Accepts null, which clears the profile so Restrictions and ProfileSettings become null
        /// and the settings stay as they are. A non-null profile rewrites the settings:
        /// UpdateAppSettings gets a new AppSettings built from the current one rather than the live
        /// instance, and its result goes through UpdateSettings.
        /// </summary>
        public async ValueTask SetProfile(Profile profile)
        {
            _profile = profile;
            if (_profile != null)
            {
                AppSettings appSettings = new(_profile.UpdateAppSettings(new AppSettings(_appSettings)));
                await UpdateSettings(appSettings);

                // System settings are swapped directly, and SystemSettingsChanged fires after
                // AppSettingsChanged has already fired.
                SystemSettings systemSettings = new(_profile.UpdateSystemSettings(_systemSettings));
                _systemSettings = systemSettings;
                SystemSettingsChanged?.Invoke();
            }
        }

        /// <summary>
        /// Startup counterpart of SetProfile: it stores a non-null profile without recomputing
        /// settings or raising events, and null keeps any earlier profile.
        /// </summary>
        public ValueTask InitializeProfileAsync(Profile profile)
        {
            if (profile != null)
            {
                _profile = profile;
            }

            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Only records the mode and raises no event; ApplicationWidth, MinMenuWidth and
        /// MaxMenuWidth reflect it on their next read.
        /// </summary>
        public ValueTask SetCollapsedStateAsync(bool isCollapsed)
        {
            _isCollapsed = isCollapsed;
            return ValueTask.CompletedTask;
        }

        public ValueTask SetPortableStateAsync(bool isPortable)
        {
            _isPortable = isPortable;
            return ValueTask.CompletedTask;
        }
        #endregion
    }
}
