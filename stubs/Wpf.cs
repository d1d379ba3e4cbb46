// Stand-in for the outside chart library: its WPF chart, series and tooltip types, only the members
// this project calls, on real WPF. It draws no series. It is not that library.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using LiveCharts.Charts;
using LiveCharts.Definitions.Series;
using LiveCharts.Dtos;

namespace LiveCharts.Wpf
{
    /// <summary>
    /// Here the properties are plain CLR properties, so Fill, Stroke, Title and the rest take no
    /// bindings or styles; in the library they are dependency properties.
    /// </summary>
    public class Series : FrameworkElement, ISeriesView
    {
        public SeriesAlgorithm Model { get; set; }
        public int ScalesXAt { get; set; }
        public int ScalesYAt { get; set; }
        public object Configuration { get; set; }
        public IChartValues Values { get; set; }
        public Geometry PointGeometry { get; set; }
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
        public string Title { get; set; }
    }

    public interface IChartTooltip
    {
        TooltipSelectionMode? SelectionMode { get; set; }
        TooltipData Data { get; set; }
    }

    public class TooltipData
    {
        public Func<double, string> XFormatter { get; set; }
        public Func<double, string> YFormatter { get; set; }
        public double? SharedValue { get; set; }
        public TooltipSelectionMode SelectionMode { get; set; }
        public List<DataPointViewModel> Points { get; set; }
    }

    public class DataPointViewModel
    {
        public SeriesViewModel Series { get; set; }
        public ChartPoint ChartPoint { get; set; }
    }

    public class SeriesViewModel
    {
        public Geometry PointGeometry { get; set; }
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
        public string Title { get; set; }
    }
}

namespace LiveCharts.Wpf.Components
{
    public interface IFondeable
    {
        Brush PointForeground { get; }
    }
}

namespace LiveCharts.Wpf.Charts.Base
{
    public class Chart : UserControl
    {
        private readonly Canvas _canvas = new Canvas();

        public Chart()
        {
            Model = new ChartCore(this);
            Content = _canvas;
            _canvas.Children.Add(DrawMargin);
            DrawMargin.SizeChanged += (sender, e) =>
                Model.DrawMargin = new CoreRectangle(0, 0, e.NewSize.Width, e.NewSize.Height);
            TooltipTimeoutTimer.Tick += (sender, e) =>
            {
                TooltipTimeoutTimer.Stop();
                if (TooltipContainer != null) TooltipContainer.IsOpen = false;
            };
        }

        public event Action<object, ChartPoint> DataHover;
        public event Action<object, ChartPoint> DataClick;

        public ChartCore Model { get; }
        public Canvas DrawMargin { get; } = new Canvas();
        /// <summary>Hides the tooltip once it runs out.</summary>
        public DispatcherTimer TooltipTimeoutTimer { get; } = new DispatcherTimer {Interval = TimeSpan.FromMilliseconds(800)};
        public bool Hoverable { get; set; } = true;
        public bool DisableAnimations { get; set; }
        public UserControl DataTooltip { get; set; }
        public Popup TooltipContainer { get; set; }
        public IEnumerable<ISeriesView> ActualSeries => Model.Series;

        public void AddToView(UIElement element)
        {
            _canvas.Children.Add(element);
        }

        /// <summary>Beside the point's area, on the draw margin.</summary>
        public Point GetTooltipPosition(ChartPoint point)
        {
            var area = point.View.ValidArea;
            return new Point(area.Left + area.Width, area.Top);
        }

        public void OnDataHover(object sender, ChartPoint point)
        {
            DataHover?.Invoke(sender, point);
        }

        public void OnDataClick(object sender, ChartPoint point)
        {
            DataClick?.Invoke(sender, point);
        }
    }
}
