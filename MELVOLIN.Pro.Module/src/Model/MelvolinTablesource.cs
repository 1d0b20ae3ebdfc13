namespace MELVOLIN.Pro.Module.Model
{
    using System.Windows.Controls;
    using System.Windows.Media;
    using MELVOLIN.Contracts;

    /// <summary>
    /// Holds a table source together with its display name, icon and query control; it has no
    /// logic.
    /// </summary>
    public class MelvolinTablesource
    {
        public string Name { get; set; }
        public ImageSource Icon { get; set; }
        public ITableSource TableSource { get; set; }
        public UserControl QueryControl { get; set; }
    }
}
