namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// The coordinate a field of an imported file holds, if any.
    /// </summary>
    internal enum FieldTag
    {
        None,
        Latitude,
        Longitude
    }
}
