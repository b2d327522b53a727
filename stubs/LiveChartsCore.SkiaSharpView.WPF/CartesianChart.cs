// Stand-in for LiveChartsCore.SkiaSharpView.WPF's CartesianChart (the package is not served): a plain
// WPF control with only the dependency properties that 012's ConnectionDetailsControl sets. It draws the
// draw-margin frame, each series' points as a line in the series' stroke colour and the series names as
// a legend; no animation, tooltips, zooming or axis labels.
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LiveChartsCore.Defaults;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;
using LiveChartsCore.Painting;
using LiveChartsCore.SkiaSharpView.Painting;

namespace LiveChartsCore.SkiaSharpView.WPF;

/// <summary>
/// A line chart over the series' values (DateTimePoint, ObservablePoint or plain numbers); it redraws
/// when the series or their values change.
/// </summary>
public class CartesianChart : UserControl
{
    public static readonly DependencyProperty SeriesProperty = Register(nameof(Series), typeof(IEnumerable<ISeries>), OnSeriesChanged);
    public static readonly DependencyProperty XAxesProperty = Register(nameof(XAxes), typeof(IEnumerable<ICartesianAxis>));
    public static readonly DependencyProperty YAxesProperty = Register(nameof(YAxes), typeof(IEnumerable<ICartesianAxis>));
    public static readonly DependencyProperty LegendTextPaintProperty = Register(nameof(LegendTextPaint), typeof(Paint));
    public static readonly DependencyProperty DrawMarginFrameProperty = Register(nameof(DrawMarginFrame), typeof(CoreDrawMarginFrame));
    public static readonly DependencyProperty DrawMarginProperty = Register(nameof(DrawMargin), typeof(Margin));

    private readonly List<INotifyCollectionChanged> _observed = new();

    public IEnumerable<ISeries>? Series { get => (IEnumerable<ISeries>?)GetValue(SeriesProperty); set => SetValue(SeriesProperty, value); }
    public IEnumerable<ICartesianAxis>? XAxes { get => (IEnumerable<ICartesianAxis>?)GetValue(XAxesProperty); set => SetValue(XAxesProperty, value); }
    public IEnumerable<ICartesianAxis>? YAxes { get => (IEnumerable<ICartesianAxis>?)GetValue(YAxesProperty); set => SetValue(YAxesProperty, value); }
    public Paint? LegendTextPaint { get => (Paint?)GetValue(LegendTextPaintProperty); set => SetValue(LegendTextPaintProperty, value); }
    public CoreDrawMarginFrame? DrawMarginFrame { get => (CoreDrawMarginFrame?)GetValue(DrawMarginFrameProperty); set => SetValue(DrawMarginFrameProperty, value); }
    public Margin? DrawMargin { get => (Margin?)GetValue(DrawMarginProperty); set => SetValue(DrawMarginProperty, value); }

    private static DependencyProperty Register(string name, Type type, PropertyChangedCallback? changed = null)
    {
        return DependencyProperty.Register(name, type, typeof(CartesianChart),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, changed));
    }

    /// <summary>
    /// Watches the series collection and each series' values; they change off the UI thread too.
    /// </summary>
    private static void OnSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var chart = (CartesianChart)d;
        chart._observed.ForEach(o => o.CollectionChanged -= chart.OnDataChanged);
        chart._observed.Clear();

        if (e.NewValue is INotifyCollectionChanged seriesCollection)
        {
            chart._observed.Add(seriesCollection);
        }
        foreach (var series in chart.Series ?? [])
        {
            if (series.Values is INotifyCollectionChanged values)
            {
                chart._observed.Add(values);
            }
        }
        chart._observed.ForEach(o => o.CollectionChanged += chart.OnDataChanged);
    }

    private void OnDataChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (sender == Series)
        {
            Dispatcher.BeginInvoke(() => OnSeriesChanged(this, new DependencyPropertyChangedEventArgs(SeriesProperty, Series, Series)));
        }
        Dispatcher.BeginInvoke(InvalidateVisual);
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        base.OnRender(drawingContext);

        var margin = DrawMargin;
        var area = new Rect(margin?.Left ?? 0, margin?.Top ?? 0,
            Math.Max(0, ActualWidth - (margin?.Left ?? 0) - (margin?.Right ?? 0)),
            Math.Max(0, ActualHeight - (margin?.Top ?? 0) - (margin?.Bottom ?? 0)));

        if (ToBrush(DrawMarginFrame?.Stroke) is Brush frameBrush)
        {
            drawingContext.DrawRectangle(null, new Pen(frameBrush, 1), area);
        }

        var lines = (Series ?? []).Select(series => (series, points: Points(series.Values).ToList())).ToList();
        var all = lines.SelectMany(line => line.points).ToList();
        if (all.Count == 0 || area.Width == 0 || area.Height == 0)
        {
            return;
        }

        double minX = all.Min(p => p.X), maxX = all.Max(p => p.X);
        double minY = Math.Min(0, all.Min(p => p.Y)), maxY = all.Max(p => p.Y);
        Point Scale(Point p) => new(
            area.Left + (maxX > minX ? (p.X - minX) / (maxX - minX) : 0) * area.Width,
            area.Bottom - (maxY > minY ? (p.Y - minY) / (maxY - minY) : 0) * area.Height);

        var legendBrush = ToBrush(LegendTextPaint) ?? Brushes.Gray;
        var legendTop = area.Top;
        foreach (var (series, points) in lines)
        {
            var stroke = series.GetType().GetProperty("Stroke")?.GetValue(series) as Paint;
            var pen = new Pen(ToBrush(stroke) ?? Brushes.Gray, stroke?.StrokeThickness ?? 1);
            for (var i = 1; i < points.Count; i++)
            {
                drawingContext.DrawLine(pen, Scale(points[i - 1]), Scale(points[i]));
            }

            var name = new FormattedText(series.Name ?? string.Empty, CultureInfo.CurrentUICulture, FlowDirection,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, legendBrush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            drawingContext.DrawRectangle(pen.Brush, null, new Rect(area.Right + 8, legendTop + name.Height / 2 - 1, 12, 2));
            drawingContext.DrawText(name, new Point(area.Right + 24, legendTop));
            legendTop += name.Height + 4;
        }
    }

    private static IEnumerable<Point> Points(IEnumerable? values)
    {
        var index = 0;
        foreach (var value in values?.Cast<object?>().ToList() ?? [])
        {
            Point? point = value switch
            {
                DateTimePoint { Value: double y } dateTimePoint => new Point(dateTimePoint.DateTime.Ticks, y),
                ObservablePoint { X: double x, Y: double y } => new Point(x, y),
                IConvertible number => new Point(index, number.ToDouble(CultureInfo.InvariantCulture)),
                _ => null
            };
            index++;
            if (point is Point p)
            {
                yield return p;
            }
        }
    }

    private static Brush? ToBrush(Paint? paint)
    {
        return paint is SolidColorPaint solid
            ? new SolidColorBrush(Color.FromArgb(solid.Color.Alpha, solid.Color.Red, solid.Color.Green, solid.Color.Blue))
            : null;
    }
}
