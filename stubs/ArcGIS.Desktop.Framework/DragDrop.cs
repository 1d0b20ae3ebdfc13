// Stand-in for the ArcGIS Pro host's drag and drop (ArcGIS.Desktop.Framework.DragDrop): the base of
// a drop handler registered in Config.daml and what the host hands it about a drop.
using System.Collections.Generic;
using System.Windows;

namespace ArcGIS.Desktop.Framework.DragDrop
{
    public abstract class DropHandlerBase
    {
        public virtual void OnDragOver(DropInfo dropInfo)
        {
        }

        public virtual void OnDrop(DropInfo dropInfo)
        {
        }
    }

    public class DropInfo
    {
        public DragEventArgs DragEventArgs { get; set; }

        public DragDropEffects Effects { get; set; }

        /// <summary>
        /// What the drop lands on, e.g. a map view.
        /// </summary>
        public object TargetModel { get; set; }

        public IList<DropDataItem> Items { get; set; } = new List<DropDataItem>();

        public bool Handled { get; set; }
    }

    /// <summary>
    /// One dropped item; for a dropped file its data is the file's path.
    /// </summary>
    public class DropDataItem
    {
        public object Data { get; set; }
    }
}
