using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;
using MELVOLIN.Contracts;
using MELVOLIN.Pro.Module.Command;
using MELVOLIN.Pro.Module.Model;
using MELVOLIN.Pro.Module.Resources;

namespace MELVOLIN.Pro.Module.ViewModel
{
    /// <summary>
    /// The table dock pane: the table tabs and the quality results of their tables.
    /// </summary>
    internal class TableViewDockpaneViewModel : DockPane
    {
        private readonly QualityResultItemsConverter _qualityResultItems = new QualityResultItemsConverter();
        private readonly DataTable _qualityResults;
        private bool _isEnabled = true;

        protected TableViewDockpaneViewModel()
        {
            // The column order is the row layout of QualityResultItemsConverter.
            _qualityResults = new DataTable();
            _qualityResults.Columns.Add("TableName", typeof(string));
            _qualityResults.Columns.Add("QualityName", typeof(string));
            _qualityResults.Columns.Add("TableScore", typeof(int));
            _qualityResults.Columns.Add("AttributeName", typeof(string));
            _qualityResults.Columns.Add("AttributeScore", typeof(int));
            CopyStatisticsToClipboardCommand = new CopyStatisticsToClipboardCommand(this);
        }

        /// <summary>
        /// The dock pane the host created; null before that.
        /// </summary>
        internal static TableViewDockpaneViewModel GetInstance()
        {
            return FrameworkApplication.DockPaneManager.Find(Strings.MELVOLIN_Pro_Module_ViewModel_TableViewDockpane)
                as TableViewDockpaneViewModel;
        }

        internal static void Toggle()
        {
            var dockPane = GetInstance();
            if (dockPane == null)
            {
                return;
            }

            if (dockPane.IsVisible)
            {
                dockPane.Hide();
            }
            else
            {
                dockPane.Activate();
            }
        }

        public TableViewsViewModel TableViews => MelvolinModule.Current.TableViewsViewModel;

        public DataView QualityResults => _qualityResults.DefaultView;

        public ICommand CopyStatisticsToClipboardCommand { get; }

        public string CopyStatisticsLabel => DockPaneResources.CopyStatisticsLabel;

        /// <summary>
        /// Off while the module is not licensed.
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                NotifyPropertyChanged(nameof(IsEnabled));
            }
        }

        /// <summary>
        /// The table's completeness with its attributes' replaces an earlier result of that table.
        /// </summary>
        internal void AddQualityResult(ITableQualityResult result)
        {
            foreach (var row in _qualityResults.Select().Where(r => Equals(_qualityResultItems.GetTableName(r), result.Name)))
            {
                _qualityResults.Rows.Remove(row);
            }

            foreach (var attributeResult in result.AttributeResults)
            {
                _qualityResults.Rows.Add(_qualityResultItems.CreateRowArray(result.Name,
                    DockPaneResources.CompletenessColumnName, result.Score, attributeResult));
            }
        }

        /// <summary>
        /// A line per attribute: table, table score, attribute and attribute score, separated by tabs.
        /// </summary>
        internal void CopyToClipboard()
        {
            var text = new StringBuilder();
            foreach (DataRow row in _qualityResults.Rows)
            {
                text.AppendLine(string.Join("\t", _qualityResultItems.GetTableName(row), _qualityResultItems.GetTableScore(row),
                    _qualityResultItems.GetAttributeName(row), _qualityResultItems.GetAttributeScore(row)));
            }

            Clipboard.SetText(text.ToString());
        }
    }
}
