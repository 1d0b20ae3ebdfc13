/*
 * Each click opens a new import window owned by the main window and shown modelessly, so the
 * application stays usable.
 */
using System.Windows;
using ArcGIS.Desktop.Framework.Contracts;

namespace MELVOLIN.Pro.Module.View
{
    internal class ShowImportDataSourceButton : Button
    {
        protected override void OnClick()
        {
            var importWindow = new ImportDatasourceView();
            importWindow.Owner = Application.Current.MainWindow;
            importWindow.Show();
        }
    }
}
