namespace LiveCharts.Geared
{
    /// <summary>
    /// The values of a geared series.
    /// </summary>
    public interface IGearedValues : IChartValues
    {
    }
}
