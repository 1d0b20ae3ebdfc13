using ArcGIS.Core.Data.DDL;

namespace MELVOLIN.Pro.Workflow.Data
{
    public class Field
    {
        public Field(Description field)
        {
            Description = field;
        }

        public Description Description { get; set; }
    }
}
