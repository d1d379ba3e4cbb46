namespace LiveCharts.Geared
{
    /// <summary>
    /// The drawing quality of a geared series.
    /// </summary>
    public enum Quality
    {
        High
    }
}
