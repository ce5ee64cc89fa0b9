namespace Server.Data
{
    /// <summary>
    /// The values are not consecutive. Casting any other integer gives an unnamed value.
    /// </summary>
    public enum ThroughputUsage
    {
        Minimal = 0,
        Low = 1,
        Medium = 5,
        High = 10,
        /// <summary>
        /// Appended for the agent's 20-thread setting; no earlier name means the same.
        /// </summary>
        VeryHigh = 20
    }
}
