namespace MELVOLIN.Open311.Model
{
    /// <summary>
    /// An open-311 request status.
    /// </summary>
    public enum Open311Status
    {
        /// <summary>
        /// Unknown is zero, so a default status value reads as not recognised rather than as Open.
        /// </summary>
        Unknown = 0,
        Open,
        Closed
    }
}
