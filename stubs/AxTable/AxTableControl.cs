// Stand-in for the table control's Windows Forms host (the control behind AxCtrl): it holds the
// table; drawing and user interaction stay plain.
using System.Windows.Forms;

namespace AxTable
{
    public class AxTableControl : Control
    {
        public ITable Table { get; } = new Table();

        public bool ShowAnalysisBar { get; set; }

        public bool ShowNavigationBar { get; set; }

        public bool ShowQueryBar { get; set; }

        public bool ReadOnly { get; set; }
    }
}
