/*
 * View model for a connection's details panel. It shows adapter facts with localized fallback text
 * and a live line chart of average upload and download rates. The constructor subscribes to the
 * connection store's change event, then builds a theme-coloured frame, series and axes. If the
 * connection is already Connected, it starts a background reader that samples every 200 ms into
 * two observable point lists. Change events for the same Id refresh bound properties, clear the
 * chart and start or stop reading. Dispose ends reading and unsubscribes.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Painting;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations.Connection;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.HomePageContextWrappers;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Models;
using SkiaSharp;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

internal class ConnectionDetailsControlVm : VmBase
{
    private readonly IConnectionStore _connectionsStore;
    private readonly ApplicationStore _applicationStore;
    private readonly ConnectionObject _connectionObject;
    /// <summary>
    /// Shared stop flag for every reader loop: setting it false makes each loop exit at its next
    /// check. It starts true so the reader launched from Initialize runs at once.
    /// </summary>
    public bool IsReading { get; set; } = true;
    public ConnectionObject ConnectionObject => _connectionObject;
    public string ConnectionName => _connectionObject.Connection.Name;
    public string DeviceName
    {
        // Falls back to localized resource text when the adapter reports a null or empty device
        // name.
        get => string.IsNullOrEmpty(_connectionObject.Adapter.DeviceName) ? ApplicationResourceExtension.GetString("CONNECTION_DEVICE_DONT_EXISTS") : _connectionObject.Adapter.DeviceName;
    }
    public string DnsSuffix
    {
        get => string.IsNullOrEmpty(_connectionObject.Adapter.DnsSuffix) ? ApplicationResourceExtension.GetString("CONNECTION_DOMAINNAME_DONT_EXISTS") : _connectionObject.Adapter.DnsSuffix;
    }
    public int WintunVersion => ConnectionObject.Adapter.WintunVersion; 
    public string NetworkAddress
    {
        // Prefers IPv4, then IPv6, then a localized no-data string. For example, an empty IPv4
        // with IPv6 set yields the IPv6 value.
        get => string.IsNullOrEmpty(_connectionObject.Adapter.IPv4) ? string.IsNullOrEmpty(_connectionObject.Adapter.IPv6) ? ApplicationResourceExtension.GetString("CONNECTION_DATA_DONT_EXISTS") : _connectionObject.Adapter.IPv6 : _connectionObject.Adapter.IPv4;
    }
    /// <summary>
    /// Point lists bound as the two series' values. They are filled and trimmed by UpdateValues on
    /// a thread-pool task, not on the UI thread.
    /// </summary>
    private readonly ObservableCollection<DateTimePoint> _uploadValue = new();
    private readonly ObservableCollection<DateTimePoint> _downloadValues = new();
    public ObservableCollection<ISeries> Series { get; set; } = null!;
    public Axis[] XAxes { get; set; } = null!;
    public Axis[] YAxes { get; set; } = null!;
    public SolidColorPaint LegendTextPaint
    {
        get
        {
            // A new paint is built on every read, so the colour follows the Display setting at
            // that moment: light text for Dark mode, dark grey otherwise.
            var backgroundColor = new SolidColorPaint
            {
                Color = _applicationStore.Settings.Display == SSLVPN.Enumerations.Settings.DisplayMode.Dark
                  ? new SKColor(246, 246, 247)
                  : new SKColor(84, 88, 97)
            };
            return backgroundColor;
        }
    }
    public DrawMarginFrame Frame { get; set; } = null!;
    public Margin Margin { get; set; } = new Margin(34f, 26f, 124f, 30f);
    public ConnectionDetailsControlVm(HomePageStoreContextWrapper homePageStoreContextWrapper, ConnectionObject connectionObject, Delegates.CreateCommand createCloseDetailsCommand)
    {
        _connectionsStore = homePageStoreContextWrapper.ConnectionStore;
        _applicationStore = homePageStoreContextWrapper.ApplicationStore;
        _connectionObject = connectionObject;

        CloseCommand = createCloseDetailsCommand();

        // Subscribing before Initialize means a status change raised while a reader is being
        // started is not missed.
        RegisterEvents();
        Initialize();
    }

    private void Initialize()
    {
        Frame = new DrawMarginFrame
        {
            Stroke = new SolidColorPaint
            {
                Color = _applicationStore.Settings.Display == SSLVPN.Enumerations.Settings.DisplayMode.Dark
                  ? new SKColor(246, 246, 247)
                  : new SKColor(84, 88, 97),
                StrokeThickness = .1f
            }
        };
        Series = new ObservableCollection<ISeries>()
        {
            new LineSeries<DateTimePoint>()
            {
                Name = "Upload",
                Values = _uploadValue,
                Fill = null,
                GeometryFill = null,
                GeometryStroke = null,
                Stroke = new SolidColorPaint
                {
                    Color = new SKColor(0, 205, 0),
                    StrokeCap = SKStrokeCap.Round,
                    StrokeThickness = 1.6f
                }
            },
            new LineSeries<DateTimePoint>()
            {
                Name = "Download",
                Values = _downloadValues,
                Fill = null,
                GeometryFill = null,
                GeometryStroke = null,
                Stroke = new SolidColorPaint
                {
                    Color = new SKColor(229, 43, 43),
                    StrokeCap = SKStrokeCap.Round,
                    StrokeThickness = 1.6f
                }
            }
        };
        // The axis uses a one-second unit and labels points through Formatter. Its three custom
        // separators are recomputed on every sample so they move with the window, and zero
        // animation speed stops the labels from sliding.
        _xAxis = new DateTimeAxis(TimeSpan.FromSeconds(1), Formatter)
        {
            CustomSeparators = GetSeparators(),
            AnimationsSpeed = TimeSpan.FromMilliseconds(0),
            SeparatorsPaint = new SolidColorPaint(_applicationStore.Settings.Display == SSLVPN.Enumerations.Settings.DisplayMode.Dark
                  ? new SKColor(246, 246, 247)
                  : new SKColor(84, 88, 97)),
            LabelsPaint = new SolidColorPaint
            {
                Color = _applicationStore.Settings.Display == SSLVPN.Enumerations.Settings.DisplayMode.Dark
                  ? new SKColor(246, 246, 247)
                  : new SKColor(84, 88, 97)
            },
            NamePaint = new SolidColorPaint
            {
                Color = _applicationStore.Settings.Display == SSLVPN.Enumerations.Settings.DisplayMode.Dark
                  ? new SKColor(246, 246, 247)
                  : new SKColor(84, 88, 97)
            },
            TextSize = 14,
            InLineNamePlacement = true,
            Padding = new Padding(4)
        };
        _yAxis = new Axis
        {
            SeparatorsPaint = new SolidColorPaint(_applicationStore.Settings.Display == SSLVPN.Enumerations.Settings.DisplayMode.Dark
                  ? new SKColor(246, 246, 247)
                  : new SKColor(84, 88, 97)),
            LabelsPaint = new SolidColorPaint
            {
                Color = _applicationStore.Settings.Display == SSLVPN.Enumerations.Settings.DisplayMode.Dark
                  ? new SKColor(246, 246, 247)
                  : new SKColor(84, 88, 97)
            },
            NamePaint = new SolidColorPaint
            {
                Color = _applicationStore.Settings.Display == SSLVPN.Enumerations.Settings.DisplayMode.Dark
                  ? new SKColor(246, 246, 247)
                  : new SKColor(84, 88, 97)
            },
            ZeroPaint = new SolidColorPaint
            {
                Color = _applicationStore.Settings.Display == SSLVPN.Enumerations.Settings.DisplayMode.Dark
                  ? new SKColor(246, 246, 247)
                  : new SKColor(84, 88, 97)
            },

            ShowSeparatorLines = false,
            Position = AxisPosition.Start,
            Padding = new Padding(4)
        };

        XAxes = [_xAxis];
        YAxes = [_yAxis];

        // A connection that is not yet Connected draws nothing here; reading starts later from
        // OnConnectionChanged.
        if (ConnectionObject.Connection.Status == ConnectionStatus.Connected)
        {
            _ = Task.Run(ReadData);
        }
    }

    public ICommand CloseCommand
    {
        get;
    }

    private DateTimeAxis _xAxis;
    private Axis _yAxis;

    private void RegisterEvents()
    {
        _connectionsStore.ConnectionChanged += OnConnectionChanged;
    }

    private void UnregisterEvents()
    {
        _connectionsStore.ConnectionChanged -= OnConnectionChanged;
    }

    /// <summary>
    /// Every path returns a completed task. Events for other connections are ignored by comparing
    /// Id.
    /// </summary>
    private Task OnConnectionChanged(ConnectionObject connectionObject)
    {
        if (!connectionObject.Id.Equals(ConnectionObject.Id))
        {
            return Task.CompletedTask;
        }
        // Leaving Connected clears both point lists through UpdateProperties and drops IsReading,
        // so the running loop stops and then clears the data once more as the current generation.
        if (connectionObject.Connection.Status != ConnectionStatus.Connected)
        {
            UpdateProperties();
            IsReading = false;
            return Task.CompletedTask;
        }
        if (connectionObject.Connection.Status == ConnectionStatus.Connected)
        {
            UpdateProperties();
            // Each Connected event starts a new reader task. A newer reader makes any older
            // loop exit at its next check, so only the latest one keeps adding points.
            _ = Task.Run(async () =>
             {
                 // IsReading is set back to true before ReadData bumps the generation. A flag left
                 // false by an earlier disconnect would otherwise end the new loop at once.
                 IsReading = true;
                 try
                 {
                     await ReadData();
                 }
                 catch { }
             });
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Clearing the points here gives a restarted connection an empty chart instead of one joined
    /// to the old session's data.
    /// </summary>
    private void UpdateProperties()
    {
        _uploadValue.Clear();
        _downloadValues.Clear();

        OnPropertyChanged(nameof(DeviceName));
        OnPropertyChanged(nameof(ConnectionObject));
        OnPropertyChanged(nameof(DnsSuffix));
        OnPropertyChanged(nameof(NetworkAddress));
        OnPropertyChanged(nameof(WintunVersion));
    }

    /// <summary>
    /// Each call appends one point per series stamped with the current time and drops the oldest
    /// above 51. At one sample every 200 ms, 51 points span 50 × 0.2 = 10 seconds, which matches
    /// the oldest separator at now minus 10 s.
    /// </summary>
    private void UpdateValues()
    {
        _uploadValue.Add(new DateTimePoint(DateTime.Now, ConnectionObject.GetAverageUpload()));
        if (_uploadValue.Count > 51)
        {
            _uploadValue.RemoveAt(0);
        }
        _downloadValues.Add(new DateTimePoint(DateTime.Now, ConnectionObject.GetAverageDownload()));
        if (_downloadValues.Count > 51)
        {
            _downloadValues.RemoveAt(0);
        }
        // Refreshing separators on each sample keeps the now, 5 s and 10 s marks aligned with the
        // newest point.
        if (_xAxis is not null)
        {
            _xAxis.CustomSeparators = GetSeparators();
        }
    }

    /// <summary>
    /// Exceptions from one sample are swallowed so a single failure does not end the reader loop.
    /// </summary>
    private ValueTask UpdateValuesAsync()
    {
        try
        {
            UpdateValues();
        }
        catch { }
        return ValueTask.CompletedTask;
    }

    private int _readerGeneration;

    private async Task ReadData()
    {
        // Increment returns the new count. The first reader gets 1 and a second gets 2, after
        // which reader 1 sees 2 ≠ 1 and leaves its loop.
        var generation = Interlocked.Increment(ref _readerGeneration);
        while (IsReading && generation == Volatile.Read(ref _readerGeneration))
        {
            // The delay comes before the sample, so the first point appears about 200 ms after
            // reading starts.
            await Task.Delay(200);
            await UpdateValuesAsync();
        }
        // Clearing after the loop means a stopped reader also empties the chart. A reader that
        // was replaced by a newer one leaves the data alone.
        if (generation == Volatile.Read(ref _readerGeneration))
        {
            _uploadValue.Clear();
            _downloadValues.Clear();
        }
    }

    /// <summary>
    /// Separators are returned as tick values because DateTimeAxis places points by DateTime ticks.
    /// They mark 10 s ago, 5 s ago and now.
    /// </summary>
    private static double[] GetSeparators()
    {
        var now = DateTime.Now;

        return [
            now.AddSeconds(-10).Ticks,
            now.AddSeconds(-5).Ticks,
            now.Ticks];
    }

    /// <summary>
    /// Labels show age relative to the time of drawing, not the stored timestamp. A point 0.4 s old
    /// shows "now", and one 7.6 s old shows "8s ago" because N0 rounds.
    /// </summary>
    private static string Formatter(DateTime date)
    {
        var secsAgo = (DateTime.Now - date).TotalSeconds;

        return secsAgo < 1
            ? $"now"
            : $"{secsAgo:N0}s ago";
    }

    /// <summary>
    /// Dropping IsReading lets the current reader exit within one 200 ms cycle and clear the
    /// points. Unsubscribing stops the store from holding this instance and from starting new
    /// readers.
    /// </summary>
    public override void Dispose()
    {
        IsReading = false;
        UnregisterEvents();
        base.Dispose();
    }
}
