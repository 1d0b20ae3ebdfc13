/*
 * Exports the tab's records into the default geodatabase on the ArcGIS worker and, when the export
 * returns a result, raises the view model's table-exported notification so a listener can add the
 * dataset to a map. Progress goes through an IProgressable sized to the record count. An exception
 * from finding the geodatabase or from the export is shown in a message box, so it does not escape
 * the async void handler.
 */
using System;
using System.Windows;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using MELVOLIN.Pro.Workflow;
using MELVOLIN.WPF.UI.Model;
using MELVOLIN.WPF.UI.Resources;
using MELVOLIN.WPF.UI.ViewModel;

namespace MELVOLIN.WPF.UI.Command
{
    /// <summary>
    /// Exports the table into the workspace geodatabase on the worker and reports the new dataset
    /// through the view model's TableExported event.
    /// </summary>
    internal class CreateMapMemberCommand : BaseToolbarCommand
    {
        internal CreateMapMemberCommand(MelvolinUserControlViewModel viewModel) : base(viewModel)
        {
        }

        public override async void Execute(object parameter)
        {
            var viewModel = MelvolinUserControlViewModel;
            // The count is read once and sets MaxCount on either kind of progress.
            var recordCount = viewModel.RecordCount;
            // Up to 100000 records use a simple progress, larger tables a cancellable dialog.
            IProgressable progressable = recordCount <= 100000
                ? new SimpleProgress { MaxCount = recordCount }
                : new ProgessWithDialog(MelvolinUserControlViewResources.ExportProgressMessage,
                    MelvolinUserControlViewResources.ExportCancelCaption) { MaxCount = recordCount };
            try
            {
                var geodatabasePath = GeodatabaseEnvironment.GetDefaultGeodatabasePath();
                // The chosen progress's progressor goes to QueuedTask.Run, so the worker reports
                // progress through the object picked above.
                var result = await QueuedTask.Run(() => viewModel.Export(geodatabasePath, progressable),
                    progressable.Progressor);
                // A null result leaves nothing to report, so no event is raised.
                if (null != result)
                {
                    viewModel.OnTableExported(result);
                }
            }
            catch (Exception ex)
            {
                ArcGIS.Desktop.Framework.Dialogs.MessageBox.Show(Application.Current.MainWindow, ex.Message, DialogResources.DialogCaption);
            }
        }

        public string ButtonLabel => MelvolinUserControlViewResources.CreateMapMemberCommandLabel;

        public string ToolTip => MelvolinUserControlViewResources.CreateMapMemberCommandToolTip;
    }
}
