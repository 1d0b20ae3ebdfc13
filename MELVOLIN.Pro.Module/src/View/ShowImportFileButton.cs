/*
 * Lets the user pick a file, then passes its path and a table name taken from that path to the
 * import dialog's view model. When the dialog closes with OK and an import result, the result's
 * data table is turned into value arrays and opened as a table tab with the chosen format's
 * geometry and coordinate extractor. The view model comes from the window's DataContext, so the
 * cast fails if the window does not set an ImportFileViewModel there.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using ArcGIS.Desktop.Framework.Contracts;
using MELVOLIN.Pro.Module.Resources;
using MELVOLIN.Pro.Module.ViewModel;
using DialogResult = System.Windows.Forms.DialogResult;

namespace MELVOLIN.Pro.Module.View
{
    /// <summary>
    /// Imports a delimited file through the import dialog, with a preview, and opens the approved
    /// records as a tab.
    /// </summary>
    internal class ShowImportFileButton : Button
    {
        protected override void OnClick()
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = OpenFileDialogResources.Title,
                Filter = OpenFileDialogResources.FileFilter
            };
            // ShowDialog returns a nullable bool, so both false and null count as cancel and
            // nothing is opened.
            if (true != openFileDialog.ShowDialog(Application.Current.MainWindow))
            {
                return;
            }

            var importWindow = new ImportFileView { Owner = Application.Current.MainWindow };
            var viewModel = (ImportFileViewModel)importWindow.DataContext;
            // The file name without its folder and extension becomes the default table name, e.g.
            // C:\data\stations.csv gives stations.
            viewModel.TableName = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
            viewModel.FileName = openFileDialog.FileName;
            // ShowDialog blocks until the window closes, so the dialog result and import result
            // read below are final.
            importWindow.ShowDialog();

            var result = viewModel.ImportResult;
            if (DialogResult.OK == viewModel.DialogResult && null != result)
            {
                // DBNull cells become plain null, and each array keeps the column order of the
                // data table.
                var rows = result.Table.Rows.Cast<System.Data.DataRow>()
                    .Select(row => row.ItemArray.Select(value => value is DBNull ? null : value).ToArray()).ToList();
                MelvolinModule.Current.TableViewsViewModel.AddTable(viewModel.TableName, result.FieldDefinitions, rows,
                    viewModel.SelectedImportDefinition.GeometryDefinition, viewModel.SelectedImportDefinition.CoordinateExtractor);
            }
        }
    }
}
