/*
 * Runs the view model's quality-score calculation on a thread-pool task and hands the result back
 * to the view model on the thread that called Execute. A failed calculation shows its error
 * message instead of delivering a result.
 */
using ArcGIS.Desktop.Framework.Threading.Tasks;
using System.Windows;
using MELVOLIN.Contracts;
using MELVOLIN.WPF.UI.ViewModel;
using System.Threading;
using System.Threading.Tasks;


namespace MELVOLIN.WPF.UI.Command;

internal class CalculateQualityToolbarCommand : BaseToolbarCommand
{

    internal CalculateQualityToolbarCommand(MelvolinUserControlViewModel viewModel) : base(viewModel)
    {
    }


    public override void Execute(object parameter)
    {
            // FromCurrentSynchronizationContext is read when Execute runs; from a WPF button this
            // is the UI dispatcher, so the continuation runs on the UI thread, and without a
            // synchronization context that call throws InvalidOperationException.
            Task.Run(() =>
            {
                return MelvolinUserControlViewModel.CalculateQualityScore();
            }).ContinueWith(task => // Continue on UI thread:
            {
                // If the calculation threw, its error is shown and no result is passed on.
                if (task.IsFaulted)
                {
                    // Task wraps the thrown exception in an AggregateException, so the message is
                    // taken from its InnerException.
                    ArcGIS.Desktop.Framework.Dialogs.MessageBox.Show(Application.Current.MainWindow,
                        task.Exception.InnerException.Message, Resources.DialogResources.DialogCaption);
                    return;
                }

                MelvolinUserControlViewModel.OnQualityScoreCalculated(task.Result);
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

    }

    public string ButtonLabel => Resources.MelvolinUserControlViewResources.CalculateQualityToolbarCommandLabel;

    public string ToolTip => Resources.MelvolinUserControlViewResources.CalculateQualityToolbarCommandTooltip;
}
