/*
 * Holds one DDL Description, which is set at construction and can be replaced later through its
 * public setter.
 */
using ArcGIS.Core.Data.DDL;

namespace MELVOLIN.Pro.Workflow.Data
{
    public class Field
    {
        public Field(Description description)
        {
            Description = description;
        }

        public Description Description { get; set; }
    }
}
