namespace MELVOLIN.Pro.Module
{
    /// <summary>
    /// Represents the features read in the Iterator
    /// </summary>
    internal class FeatureIteratorResult
    {
        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool HasMoreFeatures { get; set; }
        /// <summary>
        /// Stays null until the iterator assigns a batch.
        /// </summary>
        public object[,] Features { get; set; }
    }
}
