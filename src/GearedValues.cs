/*
 * Keeps a chart's data values and turns them, per series, into chart points that are cached and
 * reused between draws, with mouse hover, tooltip and click handling added on top. Initialize
 * hooks mouse handlers on the hosting chart and, unless SetLimits has fixed them, scans the values
 * to find the series' X, Y and weight limits. Each draw cycle calls InitializeStep to advance a
 * per-series counter; points left behind by the counter are found by GetValidPoints and dropped by
 * CollectGarbage. Collection changes and point changes ask every chart that shows a tracked series
 * to redraw. GetPoints picks a point builder based on the series' algorithm type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using LiveCharts.Charts;
using LiveCharts.Configurations;
using LiveCharts.Definitions.Series;
using LiveCharts.Dtos;
using LiveCharts.Helpers;
using LiveCharts.SeriesAlgorithms;
using LiveCharts.Wpf;
using LiveCharts.Wpf.Charts.Base;
using LiveCharts.Wpf.Components;
using Series = LiveCharts.Wpf.Series;

namespace LiveCharts.Geared
{
    /// <summary>
    /// Base class implementation for Geared Charts
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public partial class GearedValues<T> : NoisyCollection<T>, IGearedValues, IDisposable
    {
        #region Private Fields

        private ChartPoint _previousHovered;
        /// <summary>
        /// Static, so it is shared by every GearedValues of the same T. Only the first such
        /// collection initialized on a given chart attaches its mouse handlers there; later
        /// collections find the chart already present and attach none.
        /// </summary>
        private static readonly Dictionary<Chart, bool> ChartTrackers = new Dictionary<Chart, bool>();
        /// <summary>
        /// The chart this collection was last initialized on; Dispose removes its entry from
        /// ChartTrackers and unhooks this collection's mouse handlers from it.
        /// </summary>
        private Chart _chart;
        /// <summary>
        /// Starts at MinValue so the first mouse move is never throttled.
        /// </summary>
        private DateTime _lastMouseHoverTime = DateTime.MinValue;
        private Random _rnd = new Random();
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GearedValues{T}" /> class.
        /// </summary>
        public GearedValues()
        {
            // One PointTracker per series view that shows this collection, holding that view's
            // cached points, limits and draw counter.
            Trackers = new Dictionary<ISeriesView, PointTracker>();
            NoisyCollectionChanged += OnNoisyCollectionChanged;
            // Starts true, so Initialize works out the limits from the data until SetLimits is
            // called.
            EvaluatesLimits = true;
            Quality = Quality.High;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GearedValues{T}" /> class.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public GearedValues(IEnumerable<T> collection) : base(collection)
        {
            Trackers = new Dictionary<ISeriesView, PointTracker>();
            NoisyCollectionChanged += OnNoisyCollectionChanged;
            EvaluatesLimits = true;
            Quality = Quality.High;
        }
        #endregion

        #region Properties
        private Dictionary<ISeriesView, PointTracker> Trackers { get; set; }
        /// <summary>
        /// Gets the default point evaluator.
        /// </summary>
        /// <value>
        /// The default configuration.
        /// </value>
        private IPointEvaluator<T> DefaultConfiguration { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [evaluates limits].
        /// </summary>
        /// <value>
        /// <c>true</c> if [evaluates limits]; otherwise, <c>false</c>.
        /// </value>
        private bool EvaluatesLimits { get; set; }
        /// <summary>
        /// Gets or sets the series quality.
        /// </summary>
        /// <value>
        /// The quality.
        /// </value>
        public Quality Quality { get; set; }
        /// <summary>
        /// Gets or sets the point geometry.
        /// </summary>
        /// <value>
        /// The point geometry.
        /// </value>
        private Geometry PointGeometry { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Initializes the series view
        /// </summary>
        /// <param name="seriesView"></param>
        public void Initialize(ISeriesView seriesView)
        {
            // Remembered so Dispose can remove this chart's entry and unhook the handlers from it.
            var chart = (Chart) seriesView.Model.Chart.View;
            _chart = chart;

            var isDesignMode = DesignerProperties.GetIsInDesignMode((Series) seriesView);
            if (isDesignMode) Security.EL();

            if (!ChartTrackers.ContainsKey(chart))
            {
                chart.MouseMove += ChartOnMouseMove;
                chart.MouseDown += ChartOnMouseDown;
                ChartTrackers[chart] = true;
            }

            // This flag belongs to the whole collection, so a SetLimits call for any one view also
            // stops limit evaluation for every other view.
            if (!EvaluatesLimits) return; //the series has a limit set, skip
            var p = GetPointConfiguration(seriesView);
            if (p == null) return;

            // Start inverted so the first counted point sets both ends of each range.
            var minX = double.PositiveInfinity;
            var maxX = double.NegativeInfinity;
            var minY = double.PositiveInfinity;
            var maxY = double.NegativeInfinity;
            var minW = double.PositiveInfinity;
            var maxW = double.NegativeInfinity;

            var tracker = GetTracker(seriesView);
            // A single scratch point is refilled by the evaluator for each value, so no points are
            // allocated during the scan.
            var point = new ChartPoint();

            var isHz = seriesView.Model.SeriesOrientation == SeriesOrientation.Horizontal;
            var xAxis = seriesView.Model.Chart.AxisX[seriesView.ScalesXAt];
            var yAxis = seriesView.Model.Chart.AxisY[seriesView.ScalesYAt];

            // A NaN axis bound means the axis has no fixed bound, so it becomes an open infinity
            // and no point is filtered on that side.
            var tXMin = double.IsNaN(xAxis.MinValue) ? double.NegativeInfinity : xAxis.MinValue;
            var tXMax = double.IsNaN(xAxis.MaxValue) ? double.PositiveInfinity : xAxis.MaxValue;
            var tYMin = double.IsNaN(yAxis.MinValue) ? double.NegativeInfinity : yAxis.MinValue;
            var tYMax = double.IsNaN(yAxis.MaxValue) ? double.PositiveInfinity : yAxis.MaxValue;

            var j = -1;
            foreach (var instance in this)
            {
                j++;
                p.Evaluate(j, instance, point);

                // Only the value axis filters points: horizontal series test X and all others test
                // Y. For example, if the Y axis has MaxValue 10, a vertical series skips a point
                // with Y 15, so that point does not widen the limits.
                if (isHz)
                {
                    if (point.X < tXMin || point.X > tXMax) continue;
                }
                else
                {
                    if (point.Y < tYMin || point.Y > tYMax) continue;
                }

                // Financial points get their Y range from Low and High rather than Y, and they
                // also track weight.
                if (seriesView is IFinancialSeriesView)
                {
                    if (point.X < minX) minX = point.X;
                    if (point.X > maxX) maxX = point.X;
                    if (point.Low < minY) minY = point.Low;
                    if (point.High > maxY) maxY = point.High;
                    if (point.Weight < minW) minW = point.Weight;
                    if (point.Weight > maxW) maxW = point.Weight;
                }
                else if (seriesView is IScatterSeriesView ||
                         seriesView is IHeatSeriesView)
                {
                    if (point.X < minX) minX = point.X;
                    if (point.X > maxX) maxX = point.X;
                    if (point.Y < minY) minY = point.Y;
                    if (point.Y > maxY) maxY = point.Y;
                    if (point.Weight < minW) minW = point.Weight;
                    if (point.Weight > maxW) maxW = point.Weight;
                }
                else
                {
                    if (point.X < minX) minX = point.X;
                    if (point.X > maxX) maxX = point.X;
                    if (point.Y < minY) minY = point.Y;
                    if (point.Y > maxY) maxY = point.Y;
                }
            }

            // If there were no values, or every value was filtered out, the bounds are still
            // infinite here and fall back to a 0 to 1 range.
            minX = double.IsInfinity(minX) ? 0 : minX;
            maxX = double.IsInfinity(maxX) ? 1 : maxX;
            minY = double.IsInfinity(minY) ? 0 : minY;
            maxY = double.IsInfinity(maxY) ? 1 : maxY;
            minW = double.IsInfinity(minW) ? 0 : minW;
            maxW = double.IsInfinity(maxW) ? 1 : maxW;

            tracker.XLimit = new CoreLimit(minX, maxX);
            tracker.YLimit = new CoreLimit(minY, maxY);
            tracker.WLimit = new CoreLimit(minW, maxW);
        }
        /// <summary>
        /// Gets the points for each series
        /// </summary>
        /// <param name="series"></param>
        public IEnumerable<ChartPoint> GetPoints(ISeriesView series)
        {
            // Materialized so callers can enumerate the result more than once without repeating
            // the evaluation work.
            return GetPointsRaw(series).ToArray();
        }
        /// <summary>
        /// Prepares the series view for a new drawing cycle
        /// </summary>
        /// <param name="series"></param>
        public void InitializeStep(ISeriesView series)
        {
            // The overflow check runs before the increment, so the counter is reset at
            // int.MaxValue before it can wrap to a negative value.
            CheckOverFlow(series);

            var tracker = GetTracker(series);
            // Bumping the counter marks every point not yet refreshed in this cycle as older than
            // the tracker, which IsValid then reports.
            tracker.Gci += 1;
        }
        /// <summary>
        /// Not intended
        /// </summary>
        public void CollectGarbage(ISeriesView seriesView)
        {
            // Value types are cached by index and reference types by instance, so each kind is
            // removed from its own dictionary.
            var isClass = typeof(T).IsClass;
            var tracker = GetTracker(seriesView);

            // ToList takes a snapshot first, because the loop removes entries from the same
            // dictionaries that GetValidPoints is reading.
            foreach (var p in GetValidPoints(seriesView).ToList())
            {
                if (p.View != null) p.View.RemoveFromView(seriesView.Model.Chart);
                if (!isClass) tracker.Indexed.Remove(p.Key);
                else tracker.Referenced.Remove(p.Instance);
            }
        }

        /// <summary>
        /// Gets the current point tracker.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns></returns>
        public PointTracker GetTracker(ISeriesView view)
        {
            // Trackers are created lazily, so any view that asks gets one, even if Initialize has
            // not run for it yet.
            if (Trackers.TryGetValue(view, out var t)) return t;
            t = new PointTracker();
            Trackers[view] = t;
            return t;
        }
        /// <summary>
        /// Sets the values limits, stops evaluation of limits.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="xMin">The x minimum.</param>
        /// <param name="xMax">The x maximum.</param>
        /// <param name="yMin">The y minimum.</param>
        /// <param name="yMax">The y maximum.</param>
        /// <param name="wMin">The w minimum.</param>
        /// <param name="wMax">The w maximum.</param>
        public void SetLimits(ISeriesView view, double xMin, double xMax, double yMin, double yMax, double wMin = 0, double wMax = 0)
        {
            // Limits are stored on this view's tracker only. Weight limits default to 0 to 0 when
            // they are not given.
            var t = GetTracker(view);
            t.XLimit = new CoreLimit(xMin, xMax);
            t.YLimit = new CoreLimit(yMin, yMax);
            t.WLimit = new CoreLimit(wMin, wMax);
            EvaluatesLimits = false;
        }

        /// <summary>
        /// Removes the limits, start evaluating the limits
        /// </summary>
        public void RemoveLimits()
        {
            // The limits already stored in the trackers are kept until the next Initialize scans
            // the data again.
            EvaluatesLimits = true;
        }

        /// <summary>
        /// If we dont dispose and the associated Chart is also unloaded,
        /// we are losing some memory.
        /// </summary>
        public void Dispose()
        {
            // Methods that read Trackers, such as GetTracker and the change handlers, must not run
            // after this point.
            Trackers = null;
            if (_chart != null)
            {
                ChartTrackers.Remove(_chart);
                _chart.MouseMove -= ChartOnMouseMove;
                _chart.MouseDown -= ChartOnMouseDown;
            }
            _chart = null;
        }
        #endregion

        #region Private Methods

        private IEnumerable<ChartPoint> GetPointsRaw(ISeriesView view)
        {
            // A null view, or a chart whose model or axes are not ready, gives no points. At
            // design time the check is skipped and design data is shown instead.
            if (view == null) return Enumerable.Empty<ChartPoint>();

            var invalidReferences = view.Model == null || view.Model.Chart == null ||
                                    view.Model.Chart.AxisX == null || view.Model.Chart.AxisY == null ||
                                    view.Model.Chart.AxisX.Any(x => x == null);

            if (invalidReferences)
            {
                var isInDesignTime = DesignerProperties.GetIsInDesignMode((Series) view);
                if (!isInDesignTime) return Enumerable.Empty<ChartPoint>();
            }

            var evaluator = GetPointConfiguration(view);
            var isClass = typeof(T).IsClass;
            // These type checks depend only on T, so they are worked out once per call rather than
            // once per value.
            var isObservable = isClass && typeof(IObservableChartPoint).IsAssignableFrom(typeof(T));
            var isNotifyModel = isClass && typeof(INotifyPropertyChanged).IsAssignableFrom(typeof(T));

            return GetPoints(view, evaluator, isClass, isObservable, isNotifyModel);
        }

        private IEnumerable<ChartPoint> GetPoints(ISeriesView series, IPointEvaluator<T> configuration,
            bool isClass, bool isObservable, bool isNotifyPropertyChanged)
        {
            var type = series.Model.GetType();

            // At design time no real values are read, and five points at X 0 to 4 with random Y in
            // the range 0 to 99 are returned.
            var isInDesignTime = DesignerProperties.GetIsInDesignMode((Series) series);
            if (isInDesignTime)
            {
                var rnd = new Random();
                // return shaped dummy data at design time
                return new[]
                {
                    new ChartPoint {X = 0, Y = rnd.Next(0, 100)},
                    new ChartPoint {X = 1, Y = rnd.Next(0, 100)},
                    new ChartPoint {X = 2, Y = rnd.Next(0, 100)},
                    new ChartPoint {X = 3, Y = rnd.Next(0, 100)},
                    new ChartPoint {X = 4, Y = rnd.Next(0, 100)}
                };
            }

            // The model type is compared exactly, so a subclass of any listed algorithm falls
            // through to the generic builder.
            return type == typeof(LineAlgorithm) ||
                           type == typeof(StackedAreaAlgorithm) ||
                           type == typeof(StepLineAlgorithm)
                ? LinearGetPoints(series, configuration, isClass, isObservable, isNotifyPropertyChanged)
                : type == typeof(VerticalLineAlgorithm) ||
                  type == typeof(VerticalStackedAreaAlgorithm)
                    ? VerticalGetPoints(series, configuration, isClass, isObservable, isNotifyPropertyChanged)
                    : type == typeof(ScatterAlgorithm)
                        ? ScatterGetPoints(series, configuration, isClass, isObservable, isNotifyPropertyChanged)
                        : type == typeof(ColumnAlgorithm) ||
                          type == typeof(StackedColumnAlgorithm) ||
                          type == typeof(OhlcAlgorithm) ||
                          type == typeof(CandleAlgorithm)
                            ? ColumnGetPoints(series, configuration, isClass, isObservable, isNotifyPropertyChanged)
                            : GetPointsGeneric(series, configuration, isClass, isObservable);
        }

        /// <summary>
        /// Lookup order is the series' own configuration, then the series collection's
        /// configuration, then a default mapper for T.
        /// </summary>
        private IPointEvaluator<T> GetPointConfiguration(ISeriesView series)
        {
            if (series == null) return null;
            if (series.Model.SeriesCollection == null) return null;

            var pointEvaluator = (series.Configuration ?? series.Model.SeriesCollection.Configuration) as IPointEvaluator<T>;
            if (pointEvaluator != null) return pointEvaluator;

            // The default is cached on first use, so later series reuse the mapper built for the
            // orientation of the first series that needed it. If the lookup does not give an
            // IPointEvaluator, nothing is cached and the lookup is tried again next time.
            return DefaultConfiguration ??
                   (DefaultConfiguration = ChartCore
                       .Configurations
                       .GetConfig<T>(series.Model.SeriesOrientation) as IPointEvaluator<T>);
        }

        /// <summary>
        /// Value-type points are keyed by index, so the point at index j is reused even if the
        /// value there changes. Reference-type points are keyed by instance, so a moved item keeps
        /// its point and its first Key, and the same instance added twice shares one point.
        /// </summary>
        private static ChartPoint CreateOrReferenceChartPoint(bool isClass, PointTracker tracker, int j, T valueInstance)
        {
            ChartPoint cPoint;
            if (!isClass)
            {
                if (tracker.Indexed.TryGetValue(j, out cPoint)) return cPoint;
                cPoint = new ChartPoint {Instance = valueInstance, Key = j};
                tracker.Indexed[j] = cPoint;
            }
            else
            {
                if (tracker.Referenced.TryGetValue(valueInstance, out cPoint)) return cPoint;

                cPoint = new ChartPoint {Instance = valueInstance, Key = j};
                tracker.Referenced[valueInstance] = cPoint;
            }

            return cPoint;
        }

        private void OnPointChanged()
        {
            // Every series that shows this collection may sit on a different chart, so each
            // chart's updater is run.
            Trackers.Keys.ForEach(series =>
            {
                series.Model.Chart.Updater.Run(false, false);
            });
        }

        private void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Trackers.Keys.ForEach(series =>
            {
                series.Model.Chart.Updater.Run(false, false);
            });
        }

        /// <summary>
        /// Despite the name, the points returned are the stale ones: those not refreshed in the
        /// current cycle, or those with a NaN coordinate. CollectGarbage removes exactly these.
        /// </summary>
        private IEnumerable<ChartPoint> GetValidPoints(ISeriesView seriesView)
        {
            var tracker = GetTracker(seriesView);
            return tracker.Indexed.Values.Where(point => IsValid(point, tracker))
                .Concat(tracker.Referenced.Values.Where(point => IsValid(point, tracker)));
        }

        private void CheckOverFlow(ISeriesView series)
        {
            var t = GetTracker(series);
            // Once the counter reaches int.MaxValue, it and every cached point's counter are set
            // back to 0. Resetting both together keeps the comparison in IsValid consistent.
            if (t.Gci != int.MaxValue) return;
            t.Gci = 0;
            foreach (var point in t.Indexed.Values.Concat(t.Referenced.Values))
            {
                point.Gci = 0;
            }
        }

        private static bool IsValid(ChartPoint point, PointTracker tracker)
        {
            // A point is reported when its counter lags the tracker's. For example, a tracker at 5
            // and a point last stamped 4 gives true.
            return point.Gci < tracker.Gci || Double.IsNaN(point.X) || Double.IsNaN(point.Y);
        }

        private void OnNoisyCollectionChanged(IEnumerable<T> oldItems, IEnumerable<T> newItems)
        {
            // If any tracked series is null or has no chart, no updater is run at all, not even
            // for the series that do have a chart.
            if (!Trackers.Keys.All(series => series != null && series.Model.Chart != null)) return;

            Trackers.Keys.ForEach(series =>
            {
                series.Model.Chart.Updater.Run(false, false);
            });
        }

        private void ChartOnMouseMove(object sender, MouseEventArgs e)
        {
            // Mouse moves are throttled to one hit test every 50 ms, because each test builds the
            // points of every series.
            if (DateTime.Now.Subtract(_lastMouseHoverTime).TotalMilliseconds < 50) return;
            _lastMouseHoverTime = DateTime.Now;

            var view = (Chart) sender;

            var data = GetChartHoverableElement(view, e.GetPosition(view.DrawMargin));

            if (data == null)
            {
                // Moving onto empty space ends the previous hover only once, then clears it, so
                // later empty moves do nothing.
                if (_previousHovered != null) HoverLeave(_previousHovered, view);

                _previousHovered = null;
                return;
            }

            // Leave runs before enter even when the same point is still hovered, so its hover
            // state is reapplied and the tooltip timeout timer is restarted and then stopped.
            HoverLeave(_previousHovered, view);
            ChartMouseMoveEnter(data, view);
            _previousHovered = data;
        }

        private static void ChartMouseMoveEnter(ChartPoint data, Chart chart)
        {
            // Stopping the timeout timer keeps the tooltip from closing while a point is hovered.
            chart.TooltipTimeoutTimer.Stop();
            if (data == null) return;

            if (chart.Hoverable)
            {
                data.View.OnHover(data);
            }

            if (chart.DataTooltip != null)
            {
                // A tooltip with no parent has not been placed yet, so a transparent popup is
                // created once, added to the chart, and given the tooltip as its child.
                if (chart.DataTooltip.Parent == null)
                {
                    Panel.SetZIndex(chart.DataTooltip, int.MaxValue);
                    chart.TooltipContainer = new Popup
                    {
                        AllowsTransparency = true,
                        Placement = PlacementMode.RelativePoint
                    };
                    
                    chart.AddToView(chart.TooltipContainer);
                    
                    chart.TooltipContainer.Child = chart.DataTooltip;
                    Canvas.SetTop(chart.DataTooltip, 0);
                    Canvas.SetLeft(chart.DataTooltip, 0);
                }

                var toolTip = chart.DataTooltip as IChartTooltip;

                // A tooltip that does not implement IChartTooltip cannot be given data, so this
                // throws instead of showing it.
                if (toolTip == null) throw new LiveChartsException("The current tooltip is not valid, ensure it implements IChartsTooltip");

                // The series' preferred selection mode is copied in only when none is set, so a
                // mode chosen by the user wins.
                if (!toolTip.SelectionMode.HasValue)
                {
                    toolTip.SelectionMode = data.SeriesView.Model.PreferredSelectionMode;
                }

                var wpfData = ChartFunctions.GetTooltipData(data, chart.Model, toolTip.SelectionMode.Value);

                toolTip.Data = new TooltipData
                {
                    XFormatter = wpfData.XFormatter,
                    YFormatter = wpfData.YFormatter,
                    SharedValue = wpfData.Shares,
                    SelectionMode = toolTip.SelectionMode ?? TooltipSelectionMode.SharedXValues,
                    Points = wpfData.Points.Select(point => new DataPointViewModel
                    {
                        Series = new SeriesViewModel
                        {
                            PointGeometry = ((Series) point.SeriesView).PointGeometry ?? Geometry.Parse("M0,0 L1,0"),
                            Fill = point.SeriesView is IFondeable &&
                                   !(point.SeriesView is IVerticalStackedAreaSeriesView) &&
                                   !(point.SeriesView is IStackedAreaSeriesView)
                                ? ((IFondeable) point.SeriesView).PointForeground
                                : ((Series) point.SeriesView).Fill,
                            Stroke = ((Series) point.SeriesView).Stroke,
                            StrokeThickness = ((Series) point.SeriesView).StrokeThickness,
                            Title = ((Series) point.SeriesView).Title
                        },
                        ChartPoint = point
                    }).ToList()
                };

                // The popup is opened and laid out first, so the tooltip has been measured before
                // its position is computed.
                chart.TooltipContainer.IsOpen = true;
                chart.DataTooltip.UpdateLayout();

                var position = chart.GetTooltipPosition(data);
                // The position is shifted by the draw margin's offset on the chart canvas, because
                // hit testing also works relative to the draw margin.
                position = new Point(Canvas.GetLeft(chart.DrawMargin) + position.X,
                    Canvas.GetTop(chart.DrawMargin) + position.Y);

                // With animations off the popup jumps to the new position; otherwise it glides
                // there over 200 ms.
                if (chart.DisableAnimations)
                {
                    chart.TooltipContainer.VerticalOffset = position.Y;
                    chart.TooltipContainer.HorizontalOffset = position.X;
                }
                else
                {
                    chart.TooltipContainer.BeginAnimation(Popup.VerticalOffsetProperty,
                        new DoubleAnimation(position.Y, TimeSpan.FromMilliseconds(200)));
                    chart.TooltipContainer.BeginAnimation(Popup.HorizontalOffsetProperty,
                        new DoubleAnimation(position.X, TimeSpan.FromMilliseconds(200)));
                }
            }

            chart.OnDataHover(data, data);
        }

        private static void HoverLeave(ChartPoint data, Chart chart)
        {
            // Stop followed by Start restarts the countdown, so the tooltip closes one full
            // timeout after the last leave.
            chart.TooltipTimeoutTimer.Stop();
            chart.TooltipTimeoutTimer.Start();

            // The timer is restarted even when there was no previous point.
            if (data == null) return;

            if (chart.Hoverable)
            {
                data.View.OnHoverLeave(data);
            }
        }

        /// <summary>
        /// Gets the element under a specific point.
        /// </summary>
        private static ChartPoint GetChartHoverableElement(Chart chart, Point point)
        {
            // The first point in series order whose view's valid area strictly contains the mouse
            // position wins. Edges do not count: with Left 10 and Width 5, X 10 and X 15 miss,
            // while X 12 hits.
            return chart.ActualSeries
                .SelectMany(
                    x => x.Values.GetPoints(x))
                .FirstOrDefault(
                    chartPoint =>
                        chartPoint.View != null &&
                              chartPoint.View.ValidArea.Left < point.X &&
                              chartPoint.View.ValidArea.Left + chartPoint.View.ValidArea.Width > point.X &&
                              chartPoint.View.ValidArea.Top < point.Y &&
                              chartPoint.View.ValidArea.Top + chartPoint.View.ValidArea.Height > point.Y);
        }

        /// <summary>
        /// Chart mouse down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChartOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks are not throttled, and they hit test the same way hover does.
            var chart = (Chart) sender;
            var data = GetChartHoverableElement(chart, e.GetPosition(chart.DrawMargin));
            if (data == null) return;
            chart.OnDataClick(data.View, data);
        }
        #endregion
    }
}
