/*
 * Backs the general cloud tab, which shows connection status, a running connection duration, the
 * device's public IP, and the last cloud command with its execution time. On construction it reads
 * the store's CloudStatus. If the cloud link is connected or receiving data, it starts a
 * one-second DispatcherTimer, and if no public IP is known it asks the store for one. Store events
 * then drive the timer: a disconnect stops it and zeroes the duration, while connected or
 * data-received refreshes the start time and starts it. Each tick recomputes the duration from
 * that start time and notifies the binding.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows;

using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations.Cloud;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Pages.Cloud.CloudTabs
{
    /// <summary>
    /// Interaktionslogik für GenenralTabControl.xaml
    /// </summary>
    public partial class GenenralTabControl : UserControl
    {
        public GenenralTabControl()
        {
            InitializeComponent();
        }
    }

    internal class GenenralTabControlVm : VmBaseWithConnections
    {
        private readonly ApplicationStore _applicationStore;
        /// <summary>
        /// MinValue means no start is known; UpdateConnectionDurationAsync then reports zero
        /// instead of the time elapsed since DateTime.MinValue.
        /// </summary>
        private DateTime _connectionStart = DateTime.MinValue;
        private TimeSpan _connectionDuration = TimeSpan.Zero;
        private DispatcherTimer? _cloudTimer;

        public string ConnectionStatus => GetConnectionStatus();
        /// <summary>
        /// Hours come from TotalHours cast to int, so spans longer than a day keep counting in
        /// hours: 1 day 2 h 3 min 4 s displays as 26:03:04.
        /// </summary>
        public string ConnectionDuration => $"{(int)_connectionDuration.TotalHours:00}:{_connectionDuration.Minutes:00}:{_connectionDuration.Seconds:00}"; // Format to display
        public string DevicePublicIP => GetDevicePublicIP();
        public string LastCloudCommand => GetLastCloudCommand();
        public string ExecutionTime => GetExecutionTime();
        /// <summary>
        /// ASCConnectionsCount comes from the base class; nothing in this class raises change
        /// notifications for these two properties.
        /// </summary>
        public bool ASCCountIsVisible => ASCConnectionsCount > 0;
        public string ASCCount => ASCConnectionsCount.ToString();

        public GenenralTabControlVm(ApplicationStore applicationStore, 
                                    IConnectionStore connectionsStore) : base(connectionsStore)
        {
            _applicationStore = applicationStore;

            Initialize();
            RegisterEvents();
        }

        private void RegisterEvents()
        {
            _applicationStore.CloudStatusChanged += OnCloudStatusChanged;
            _applicationStore.DevicePublicIPChanged += OnDevicePublicIPChanged;
        }

        private void UnregisterEvents()
        {
            _applicationStore.CloudStatusChanged -= OnCloudStatusChanged;
            _applicationStore.DevicePublicIPChanged -= OnDevicePublicIPChanged;
        }

        /// <summary>
        /// The constructor does not wait for this async void method, so it may return before the
        /// public IP lookup finishes. When the link is connected, the duration is computed once
        /// right away, so it shows before the first tick.
        /// </summary>
        private async void Initialize()
        {
            _connectionStart = _applicationStore.CloudStatus?.ConnectionInformations.Start ?? DateTime.MinValue;
            if(_applicationStore.CloudStatus?.ConnectionInformations.Status == CloudStatus.CONNECTED
            || _applicationStore.CloudStatus?.ConnectionInformations.Status == CloudStatus.DATA_RECEIVED)
            {
                await UpdateConnectionDurationAsync();
                await StartCloudConnectionTimer();
            }

            if(string.IsNullOrEmpty(_applicationStore.DevicePublicIP))
                await _applicationStore.GetPublicIPAsync();
        }

        private void OnDevicePublicIPChanged()
        {
            OnPropertyChanged("DevicePublicIP");
        }

        private async void OnCloudStatusChanged()
        {
            // RECONNECTING, or any other status, leaves the timer and duration untouched; only the
            // notifications below are raised.
            if(_applicationStore.CloudStatus?.ConnectionInformations.Status == CloudStatus.DISCONNECTED)
                await StopCloudConnectionTimer();

            if(_applicationStore.CloudStatus?.ConnectionInformations.Status == CloudStatus.CONNECTED
            || _applicationStore.CloudStatus?.ConnectionInformations.Status == CloudStatus.DATA_RECEIVED)
            {
                // The start time is refreshed even when the timer is already running, so a new
                // start reported by the store takes effect on the next tick.
                _connectionStart = _applicationStore.CloudStatus?.ConnectionInformations.Start ?? DateTime.MinValue;
                await StartCloudConnectionTimer();
            }

            OnPropertyChanged("ConnectionStatus");
            OnPropertyChanged("LastCloudCommand");
            OnPropertyChanged("ExecutionTime");
        }

        private ValueTask StartCloudConnectionTimer()
        {
            // If the timer is already running there is nothing to do, which keeps repeated
            // CONNECTED or DATA_RECEIVED events from stacking timers.
            if(_cloudTimer?.IsEnabled == true)
                return new ValueTask();

            try
            {
                // An existing stopped timer is reused. A new one ticks every second at ContextIdle
                // priority on the dispatcher of the calling thread.
                _cloudTimer ??= new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.ContextIdle, TimerCallback, Dispatcher.CurrentDispatcher);
                _cloudTimer.Start();
            }
            catch(Exception)
            {
            }
            return new ValueTask();
        }

        private ValueTask StopCloudConnectionTimer()
        {
            if(_cloudTimer != null)
            {
                _cloudTimer.Stop();
                // Dropping the reference means the next start creates a new timer.
                _cloudTimer = null;
            }

            _connectionDuration = TimeSpan.Zero;

            return new ValueTask();
        }

        private async void TimerCallback(object? eventHandler, EventArgs eventArgs)
        {
            await UpdateConnectionDurationAsync();
        }

        private string GetConnectionStatus()
        {
            // A null status, or any value not listed, maps to the exception text.
            return _applicationStore.CloudStatus?.ConnectionInformations.Status switch
            {
                CloudStatus.CONNECTED => "STATUS_CONNECTED".GetString(),
                CloudStatus.DISCONNECTED => "STATUS_DISCONNECTED".GetString(),
                CloudStatus.DATA_RECEIVED => "STATUS_DATA_RECEIVED".GetString(),
                CloudStatus.RECONNECTING => "STATUS_RECONNECTING".GetString(),
                _ => "STATUS_EXCEPTION".GetString()
            };
        }

        private string GetDevicePublicIP()
        {
            if(!string.IsNullOrEmpty(_applicationStore.DevicePublicIP))
                return _applicationStore.DevicePublicIP;

            return "PUBLIC_IP_EMPTY".GetString();
        }

        private string GetLastCloudCommand()
        {
            if(!string.IsNullOrEmpty(_applicationStore.CloudStatus?.LastCommand.Name))
                return _applicationStore.CloudStatus?.LastCommand.Name;

            return "COMMAND_NOT_EXECUTED".GetString();
        }

        private string GetExecutionTime()
        {
            if(!string.IsNullOrEmpty(_applicationStore.CloudStatus?.LastCommand.ExecutionTime))
                return _applicationStore.CloudStatus?.LastCommand.ExecutionTime;

            return "COMMAND_NOT_EXECUTED".GetString();
        }

        private ValueTask UpdateConnectionDurationAsync()
        {
            // With no known start, show zero and notify so the binding clears.
            if(_connectionStart == DateTime.MinValue)
            {
                _connectionDuration = TimeSpan.Zero;
                OnPropertyChanged("ConnectionDuration");
                return new ValueTask();
            }

            try
            {
                // Example: a start at 10:00:00 read at 11:02:03.7 gives 01:02:03, because
                // fractional seconds are dropped when the TimeSpan is rebuilt.
                TimeSpan ts = DateTime.Now - _connectionStart;
                _connectionDuration = new TimeSpan((int)ts.TotalHours, ts.Minutes, ts.Seconds);

                OnPropertyChanged("ConnectionDuration");
            }
            catch(Exception)
            {
                // On failure the duration is zeroed but no notification is sent, so the display
                // keeps its previous text.
                _connectionDuration = TimeSpan.Zero;
            }

            return new ValueTask();
        }

        public override void Dispose()
        {
            UnregisterEvents();
            // The timer is stopped but its reference is not cleared; base disposal follows after
            // unsubscribing.
            _cloudTimer?.Stop();
            base.Dispose();
        }
    }
}
