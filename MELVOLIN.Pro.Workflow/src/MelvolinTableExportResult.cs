/*
 * Holds the path of an exported dataset and whether it became a point feature class.
 */
namespace MELVOLIN.Pro.Workflow
{
    public class MelvolinTableExportResult
    {
        public string ConnectionPath { get; internal set; }

        public bool IsLayer { get; internal set; }

        public bool ShouldBeRegistered { get; set; }
    }
}
