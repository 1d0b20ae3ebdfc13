using ArcGIS.Desktop.Framework.Threading.Tasks;

namespace MELVOLIN.Pro.Workflow
{
    /// <summary>
    /// A progress object that never cancels and ignores messages, so exports run to the end without
    /// any user interface.
    /// </summary>
    public class SimpleProgress : IProgressable
    {
        /// <summary>
        /// Set this to the record count for a query.  
        /// </summary>
        public int MaxCount { get; set; }

        public void UpdateMessage(string message)
        {
        }

        public bool IsCancelRequested => false;
        public void Cancel()
        {
        }

        public Progressor Progressor => Progressor.None;
    }
}
