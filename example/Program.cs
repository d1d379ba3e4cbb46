using System;
using LiveCharts;
using LiveCharts.Geared;
using LiveCharts.SeriesAlgorithms;
using LiveCharts.Wpf;
using LiveCharts.Wpf.Charts.Base;

/// <summary>
/// Does the chart's part for one series drawn from a GearedValues: one drawing cycle, one added
/// value, then the series' points and limits.
/// </summary>
internal static class Program
{
    [STAThread]
    private static void Main()
    {
        var chart = new Chart();
        chart.Model.AxisX.Add(new AxisCore());
        chart.Model.AxisY.Add(new AxisCore());
        var values = new GearedValues<double>(new[] {3d, 7, 2});
        var series = new Series {Values = values, Model = new LineAlgorithm {Chart = chart.Model}};
        chart.Model.Series.Add(series);

        chart.Model.Updater.Run(false, false);
        // The collection's own change handler asks the chart to redraw.
        values.Add(5);

        foreach (var point in values.GetPoints(series)) Console.WriteLine($"({point.X}, {point.Y})");
        var tracker = values.GetTracker(series);
        Console.WriteLine($"X limit: {tracker.XLimit.Min} to {tracker.XLimit.Max}");
        Console.WriteLine($"Y limit: {tracker.YLimit.Min} to {tracker.YLimit.Max}");
    }
}
