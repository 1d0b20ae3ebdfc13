// Stand-in for the ArcGIS Pro host's controls (ArcGIS.Desktop.Framework.Controls): its window.
using System.Windows;

namespace ArcGIS.Desktop.Framework.Controls
{
    /// <summary>
    /// A window styled by the host; here a plain WPF window.
    /// </summary>
    public class ProWindow : Window
    {
    }
}
