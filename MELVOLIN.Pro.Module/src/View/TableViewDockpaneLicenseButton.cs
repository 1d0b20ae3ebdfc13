using System.Windows;
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;

namespace MELVOLIN.Pro.Module.View
{
    /// <summary>
    /// Button that shows the license information dialog.
    /// </summary>
    internal class TableViewDockpaneLicenseButton : Button
    {
        /// <summary>
        /// Opens the license dialog modally, blocking the panel until it is closed.
        /// </summary>
        protected override void OnClick()
        {
            var dialog=new License.LicenseInfoForm();
            dialog.ShowDialog();
        }
    }
}
