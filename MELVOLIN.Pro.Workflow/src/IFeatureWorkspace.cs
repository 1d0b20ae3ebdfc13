using System.Collections.Generic;
using MELVOLIN.Contracts;

namespace MELVOLIN.Pro.Workflow
{
    /// <summary>
    /// A workspace that also creates feature classes.
    /// </summary>
    public interface IFeatureWorkspace : IWorkspace
    {
        IFeatureClass CreateFeatureClass(string tableName, IList<IFieldDefinition> fieldDefinitions,
            IGeometryDefinition geometryDefinition);
    }
}
