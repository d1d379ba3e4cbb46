namespace LiveCharts.Geared
{
    /// <summary>
    /// The design-time licence check.
    /// </summary>
    internal static class Security
    {
        /// <summary>
        /// No licence can be validated here, so this always refuses.
        /// </summary>
        public static void EL()
        {
            throw new LiveChartsException("No valid licence was found.");
        }
    }
}
