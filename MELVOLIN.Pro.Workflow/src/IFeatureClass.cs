namespace MELVOLIN.Pro.Workflow
{
    /// <summary>
    /// A table with the positions of its object id and shape fields (-1: no shape).
    /// </summary>
    public interface IFeatureClass : ITable
    {
        int OidFieldIndex { get; set; }

        int ShapeFieldIndex { get; set; }
    }
}
