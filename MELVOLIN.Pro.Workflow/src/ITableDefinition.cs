namespace MELVOLIN.Pro.Workflow
{
    /// <summary>
    /// A table of a workspace, by its short name.
    /// </summary>
    public interface ITableDefinition
    {
        string TableName { get; }
    }
}
