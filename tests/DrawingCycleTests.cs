/*
 * Checks the tracker bookkeeping of GearedValues. InitializeStep must raise the tracker's Gci, and
 * at int.MaxValue it must reset the Gci to 1 and every stored point's Gci to 0. CollectGarbage
 * must keep only points whose Gci equals the tracker's and whose X and Y are numbers, and it must
 * mark the other points' views as removed. Both the by-index and by-instance dictionaries are
 * checked, and each test builds its own values, view and tracker.
 */
using System.Collections.Generic;
using System.Linq;
using LiveCharts;
using LiveCharts.Charts;
using LiveCharts.Definitions.Series;
using LiveCharts.Dtos;
using LiveCharts.Geared;
using LiveCharts.SeriesAlgorithms;
using Xunit;

public class DrawingCycleTests
{
    /// <summary>
    /// A bare ISeriesView whose Model is a LineAlgorithm on a ChartCore given null; the other
    /// members keep their defaults.
    /// </summary>
    private class SeriesView : ISeriesView
    {
        public SeriesAlgorithm Model { get; } = new LineAlgorithm {Chart = new ChartCore(null)};
        public int ScalesXAt { get; }
        public int ScalesYAt { get; }
        public object Configuration { get; }
        public IChartValues Values { get; }
    }

    [Fact]
    public void InitializeStepAdvancesGciAndDropsBackAtMaxValue()
    {
        var values = new GearedValues<double>();
        var view = new SeriesView();
        var tracker = values.GetTracker(view);
        values.InitializeStep(view);
        Assert.Equal(1, tracker.Gci);

        var byIndex = new ChartPoint {Gci = int.MaxValue};
        var byInstance = new ChartPoint {Gci = int.MaxValue};
        tracker.Indexed[0] = byIndex;
        tracker.Referenced["item"] = byInstance;
        // At int.MaxValue the next step cannot add one without overflowing, so it must wrap to 1
        // and zero both points' Gci instead.
        tracker.Gci = int.MaxValue;
        values.InitializeStep(view);

        Assert.Equal(1, tracker.Gci);
        Assert.Equal(0, byIndex.Gci);
        Assert.Equal(0, byInstance.Gci);
    }

    [Fact]
    public void CollectGarbageDropsStaleAndNaNPointsByIndex()
    {
        var values = new GearedValues<double>();
        var view = new SeriesView();
        var tracker = values.GetTracker(view);
        var points = FreshStaleNaNXNaNY(tracker);
        for (var i = 0; i < points.Length; i++)
        {
            points[i].Key = i;
            tracker.Indexed[i] = points[i];
        }

        values.CollectGarbage(view);

        AssertOnlyFreshKept(points, tracker.Indexed.Values);
    }

    [Fact]
    public void CollectGarbageDropsStaleAndNaNPointsByInstance()
    {
        // GearedValues<object> with the Referenced dictionary repeats the by-index test for items
        // keyed by instance.
        var values = new GearedValues<object>();
        var view = new SeriesView();
        var tracker = values.GetTracker(view);
        var points = FreshStaleNaNXNaNY(tracker);
        foreach (var point in points)
        {
            point.Instance = new object();
            tracker.Referenced[point.Instance] = point;
        }

        values.CollectGarbage(view);

        AssertOnlyFreshKept(points, tracker.Referenced.Values);
    }

    private static ChartPoint[] FreshStaleNaNXNaNY(PointTracker tracker)
    {
        tracker.Gci = 7;
        // Gci 7 matches the tracker, the second point is stale at 6, and the last two carry NaN in
        // X or Y, so only the first should survive.
        return new[] {Point(7, 1, 1), Point(6, 1, 1), Point(7, double.NaN, 1), Point(7, 1, double.NaN)};
    }

    private static ChartPoint Point(int gci, double x, double y)
    {
        return new ChartPoint {Gci = gci, X = x, Y = y, View = new PointView(new CoreRectangle(0, 0, 0, 0))};
    }

    private static void AssertOnlyFreshKept(ChartPoint[] points, IEnumerable<ChartPoint> kept)
    {
        Assert.Equal(new[] {points[0]}, kept);
        Assert.Equal(new[] {false, true, true, true}, points.Select(point => ((PointView) point.View).IsRemoved));
    }
}
