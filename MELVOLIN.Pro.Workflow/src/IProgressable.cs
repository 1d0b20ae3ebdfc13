/*
 * A progress and cancellation contract; the exporter polls it every 10000 inserted rows for
 * cancellation and to post status messages.
 */
using ArcGIS.Desktop.Framework.Threading.Tasks;

namespace MELVOLIN.Pro.Workflow
{
    public interface IProgressable
    {
        int MaxCount { get; }

        void UpdateMessage(string message);

        bool IsCancelRequested { get; }

        void Cancel();

        Progressor Progressor { get; }
    }
}
