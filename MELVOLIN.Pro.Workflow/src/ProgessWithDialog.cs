/*
 * Shows an ArcGIS Pro progress dialog and exposes a cancelable progressor for it. Status text goes
 * to the progressor, and cancellation can be requested or checked through the source's token.
 */
using System.Threading;
using ArcGIS.Desktop.Framework.Threading.Tasks;

namespace MELVOLIN.Pro.Workflow
{
	public class ProgessWithDialog : IProgressable
	{
		private readonly ProgressDialog _dialog;
		private readonly CancelableProgressorSource _cancelable;
		public ProgessWithDialog(string message, string cancelMessage)
		{
			// Create a dialog.
			_dialog = new ProgressDialog(message, cancelMessage, false);
			
			// Create a token to cancel.
			_cancelable = new CancelableProgressorSource(_dialog);

			// Indeterminate.
			_cancelable.Max = uint.MaxValue;
			_cancelable.Value = 0;
		}

		public int MaxCount { get; set; }

		public void UpdateMessage(string message)
		{
			_cancelable.Progressor.Status = message;
		}

		public bool IsCancelRequested => _cancelable.Progressor.CancellationToken.IsCancellationRequested;

        public void Cancel()
		{
			_cancelable.CancellationTokenSource.Cancel();
		}

		public Progressor Progressor => _cancelable.Progressor;
	}
}
