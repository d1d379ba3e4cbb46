// Stand-in for the outside chart library: the chart's core, its drawing cycle and the series
// algorithms, plain but computing from their input. It draws nothing. It is not that library.
using System;
using System.Collections.Generic;
using LiveCharts.Configurations;
using LiveCharts.Dtos;

namespace LiveCharts.Charts
{
    public class ChartCore
    {
        public ChartCore(object view)
        {
            View = view;
            Updater = new ChartUpdater(this);
        }

        /// <summary>The chart control this core belongs to.</summary>
        public object View { get; }
        public SeriesCollection Series { get; } = new SeriesCollection();
        public List<AxisCore> AxisX { get; } = new List<AxisCore>();
        public List<AxisCore> AxisY { get; } = new List<AxisCore>();
        /// <summary>The size of the area the series are drawn in; the chart control keeps it current.</summary>
        public CoreRectangle DrawMargin { get; set; } = new CoreRectangle(0, 0, 0, 0);
        public ChartUpdater Updater { get; }
        public static PointConfigurations Configurations { get; } = new PointConfigurations();
    }

    public class ChartUpdater
    {
        private const double PointRadius = 5;
        private readonly ChartCore _chart;

        public ChartUpdater(ChartCore chart)
        {
            _chart = chart;
        }

        /// <summary>
        /// The drawing cycle: every series' values are evaluated, each point without a view gets one
        /// at its place on the draw margin, and the stale points are collected. Both flags are
        /// accepted as the chart's callers pass them; this stand-in always runs the whole cycle.
        /// </summary>
        public void Run(bool restartView = false, bool force = false)
        {
            var area = _chart.DrawMargin;
            foreach (var series in _chart.Series)
            {
                var values = series.Values;
                values.Initialize(series);
                values.InitializeStep(series);
                var tracker = values.GetTracker(series);
                foreach (var point in values.GetPoints(series))
                {
                    if (point.View != null) continue;
                    var x = Scale(point.X, tracker.XLimit, area.Width);
                    var y = area.Height - Scale(point.Y, tracker.YLimit, area.Height);
                    point.View = new PointView(new CoreRectangle(x - PointRadius, y - PointRadius,
                        2 * PointRadius, 2 * PointRadius));
                }
                values.CollectGarbage(series);
            }
        }

        private static double Scale(double value, CoreLimit limit, double size)
        {
            if (limit == null || limit.Max <= limit.Min) return size / 2;
            return (value - limit.Min) / (limit.Max - limit.Min) * size;
        }
    }

    /// <summary>A point's place on the chart; nothing is drawn.</summary>
    public class PointView : IChartPointView
    {
        public PointView(CoreRectangle validArea)
        {
            ValidArea = validArea;
        }

        public CoreRectangle ValidArea { get; }
        public bool IsHovered { get; private set; }
        public bool IsRemoved { get; private set; }

        public void RemoveFromView(ChartCore chart)
        {
            IsRemoved = true;
        }

        public void OnHover(ChartPoint point)
        {
            IsHovered = true;
        }

        public void OnHoverLeave(ChartPoint point)
        {
            IsHovered = false;
        }
    }

    public class PointConfigurations
    {
        /// <summary>For a numeric T, maps an item's index and value to a point; null for other T.</summary>
        public object GetConfig<T>(SeriesOrientation orientation)
        {
            var type = typeof(T);
            var isNumeric = type == typeof(decimal) || type.IsPrimitive && type != typeof(bool) && type != typeof(char);
            return isNumeric ? new IndexedPointEvaluator<T>(orientation) : null;
        }
    }

    internal class IndexedPointEvaluator<T> : IPointEvaluator<T>
    {
        private readonly SeriesOrientation _orientation;

        public IndexedPointEvaluator(SeriesOrientation orientation)
        {
            _orientation = orientation;
        }

        public void Evaluate(int key, T value, ChartPoint point)
        {
            var number = Convert.ToDouble(value);
            point.X = _orientation == SeriesOrientation.Horizontal ? key : number;
            point.Y = _orientation == SeriesOrientation.Horizontal ? number : key;
        }
    }
}

namespace LiveCharts.SeriesAlgorithms
{
    public class LineAlgorithm : SeriesAlgorithm { }
    public class StackedAreaAlgorithm : SeriesAlgorithm { }
    public class StepLineAlgorithm : SeriesAlgorithm { }
    public class ScatterAlgorithm : SeriesAlgorithm { }
    public class ColumnAlgorithm : SeriesAlgorithm { }
    public class StackedColumnAlgorithm : SeriesAlgorithm { }
    public class OhlcAlgorithm : SeriesAlgorithm { }
    public class CandleAlgorithm : SeriesAlgorithm { }

    public class VerticalLineAlgorithm : SeriesAlgorithm
    {
        public VerticalLineAlgorithm()
        {
            SeriesOrientation = SeriesOrientation.Vertical;
        }
    }

    public class VerticalStackedAreaAlgorithm : SeriesAlgorithm
    {
        public VerticalStackedAreaAlgorithm()
        {
            SeriesOrientation = SeriesOrientation.Vertical;
        }
    }
}
