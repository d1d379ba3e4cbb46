// Stand-in for the outside chart library: only the core types and members this project calls,
// plain but computing from their input. It is not that library.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LiveCharts.Charts;
using LiveCharts.Definitions.Series;
using LiveCharts.Dtos;

namespace LiveCharts
{
    public enum SeriesOrientation { Horizontal, Vertical }

    /// <summary>
    /// Only SharedXValues exists in this stub; the library's enum has further modes, such as
    /// OnlySender.
    /// </summary>
    public enum TooltipSelectionMode { SharedXValues }

    public class ChartPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Low { get; set; }
        public double High { get; set; }
        public double Weight { get; set; }
        public object Instance { get; set; }
        public int Key { get; set; }
        public IChartPointView View { get; set; }
        public int Gci { get; set; }
        public ISeriesView SeriesView { get; set; }
    }

    public interface IChartPointView
    {
        CoreRectangle ValidArea { get; }
        void RemoveFromView(ChartCore chart);
        void OnHover(ChartPoint point);
        void OnHoverLeave(ChartPoint point);
    }

    /// <summary>The points of one series, by index for value items and by instance for reference items.</summary>
    public class PointTracker
    {
        public CoreLimit XLimit { get; set; }
        public CoreLimit YLimit { get; set; }
        public CoreLimit WLimit { get; set; }
        public int Gci { get; set; }
        public Dictionary<int, ChartPoint> Indexed { get; } = new Dictionary<int, ChartPoint>();
        public Dictionary<object, ChartPoint> Referenced { get; } = new Dictionary<object, ChartPoint>();
    }

    public interface IChartValues
    {
        void Initialize(ISeriesView seriesView);
        void InitializeStep(ISeriesView series);
        IEnumerable<ChartPoint> GetPoints(ISeriesView series);
        void CollectGarbage(ISeriesView seriesView);
        PointTracker GetTracker(ISeriesView view);
    }

    public interface IObservableChartPoint
    {
        event Action PointChanged;
    }

    public class LiveChartsException : Exception
    {
        public LiveChartsException(string message) : base(message)
        {
        }
    }

    /// <summary>The chart's series, with a point configuration shared by them.</summary>
    public class SeriesCollection : List<ISeriesView>
    {
        public object Configuration { get; set; }
    }

    public class AxisCore
    {
        public double MinValue { get; set; } = double.NaN;
        public double MaxValue { get; set; } = double.NaN;
    }

    public abstract class SeriesAlgorithm
    {
        public ChartCore Chart { get; set; }
        public SeriesCollection SeriesCollection => Chart?.Series;
        public SeriesOrientation SeriesOrientation { get; protected set; } = SeriesOrientation.Horizontal;
        public TooltipSelectionMode PreferredSelectionMode { get; set; } = TooltipSelectionMode.SharedXValues;
    }

    public class TooltipDataViewModel
    {
        public Func<double, string> XFormatter { get; set; }
        public Func<double, string> YFormatter { get; set; }
        public double? Shares { get; set; }
        public IEnumerable<ChartPoint> Points { get; set; }
    }

    public static class ChartFunctions
    {
        /// <summary>The hovered point, then the points of the chart's other series at its X.</summary>
        public static TooltipDataViewModel GetTooltipData(ChartPoint senderPoint, ChartCore chart, TooltipSelectionMode selectionMode)
        {
            // This stub ignores selectionMode and always gathers the points sharing the sender's
            // X, whereas the library picks points by the mode.
            var others = chart.Series.Where(series => series != senderPoint.SeriesView)
                .SelectMany(series => series.Values.GetPoints(series))
                .Where(point => point.X == senderPoint.X);
            // Values are formatted with plain ToString here, whereas the library takes the
            // formatters from the point's axes.
            return new TooltipDataViewModel
            {
                XFormatter = value => value.ToString(),
                YFormatter = value => value.ToString(),
                Shares = senderPoint.X,
                Points = new[] {senderPoint}.Concat(others).ToList()
            };
        }
    }
}

namespace LiveCharts.Dtos
{
    public class CoreLimit
    {
        public CoreLimit(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; }
        public double Max { get; }
    }

    public class CoreRectangle
    {
        public CoreRectangle(double left, double top, double width, double height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        public double Left { get; }
        public double Top { get; }
        public double Width { get; }
        public double Height { get; }
    }
}

namespace LiveCharts.Configurations
{
    public interface IPointEvaluator<in T>
    {
        void Evaluate(int key, T value, ChartPoint point);
    }
}

namespace LiveCharts.Definitions.Series
{
    public interface ISeriesView
    {
        SeriesAlgorithm Model { get; }
        int ScalesXAt { get; }
        int ScalesYAt { get; }
        object Configuration { get; }
        IChartValues Values { get; }
    }

    public interface IFinancialSeriesView : ISeriesView { }
    public interface IScatterSeriesView : ISeriesView { }
    public interface IHeatSeriesView : ISeriesView { }
    public interface IVerticalStackedAreaSeriesView : ISeriesView { }
    public interface IStackedAreaSeriesView : ISeriesView { }
}

namespace LiveCharts.Helpers
{
    /// <summary>A list that raises NoisyCollectionChanged(oldItems, newItems) on every change.</summary>
    public class NoisyCollection<T> : Collection<T>
    {
        public NoisyCollection()
        {
        }

        public NoisyCollection(IEnumerable<T> collection) : base(new List<T>(collection))
        {
        }

        public event Action<IEnumerable<T>, IEnumerable<T>> NoisyCollectionChanged;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Raise(new T[0], new[] {item});
        }

        protected override void SetItem(int index, T item)
        {
            var old = this[index];
            base.SetItem(index, item);
            Raise(new[] {old}, new[] {item});
        }

        protected override void RemoveItem(int index)
        {
            var old = this[index];
            base.RemoveItem(index);
            Raise(new[] {old}, new T[0]);
        }

        protected override void ClearItems()
        {
            var old = this.ToArray();
            base.ClearItems();
            Raise(old, new T[0]);
        }

        private void Raise(IEnumerable<T> oldItems, IEnumerable<T> newItems)
        {
            NoisyCollectionChanged?.Invoke(oldItems, newItems);
        }
    }

    public static class Extensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
        }
    }
}
