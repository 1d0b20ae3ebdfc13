using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;
using MELVOLIN.Contracts;
using MELVOLIN.Pro.Module.Command;
using MELVOLIN.Pro.Module.Model;
using MELVOLIN.WPF.UI.Model;
using MELVOLIN.WPF.UI.View;
using MELVOLIN.WPF.UI.ViewModel;

namespace MELVOLIN.Pro.Module.ViewModel
{
    /// <summary>
    /// The table tabs of the dock pane and the one shown.
    /// </summary>
    internal class TableViewsViewModel : INotifyPropertyChanged
    {
        private MelvolinTabItem _selectedTabItem;

        public ObservableCollection<MelvolinTabItem> TabItems { get; } = new ObservableCollection<MelvolinTabItem>();

        public MelvolinTabItem SelectedTabItem
        {
            get => _selectedTabItem;
            set
            {
                _selectedTabItem = value;
                OnPropertyChanged();
            }
        }

        public ICommand CloseTabItemCommand { get; } = new CloseTabItemCommand();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The quality scores calculated in the tab go to the dock pane's results; a table it
        /// exports goes to the map.
        /// </summary>
        internal void AddTabItem(MelvolinTabItem tabItem, bool select)
        {
            TabItems.Add(tabItem);
            tabItem.MelvolinView.ViewModel.QualityScoreCalculated += OnQualityScoreCalculated;
            tabItem.MelvolinView.ViewModel.TableExported += OnTableExported;
            if (select)
            {
                SelectedTabItem = tabItem;
            }
        }

        internal void RemoveTabItem(MelvolinTabItem tabItem)
        {
            if (TabItems.Remove(tabItem))
            {
                tabItem.MelvolinView.ViewModel.QualityScoreCalculated -= OnQualityScoreCalculated;
                tabItem.MelvolinView.ViewModel.TableExported -= OnTableExported;
            }
        }

        /// <summary>
        /// Selects the tab and shows the dock pane.
        /// </summary>
        internal void ShowTabItem(MelvolinTabItem tabItem)
        {
            SelectedTabItem = tabItem;
            TableViewDockpaneViewModel.GetInstance()?.Activate();
        }

        /// <summary>
        /// Opens the rows (a value per field) as a new tab and shows it; the coordinate extractor,
        /// if any, reads each record's point from its values.
        /// </summary>
        internal void AddTable(string name, IEnumerable<IFieldDefinition> fieldDefinitions, IList<object[]> rows,
            IGeometryDefinition geometryDefinition, ICoordinateExtractor coordinateExtractor = null)
        {
            var viewModel = new MelvolinUserControlViewModel
            {
                SourceName = name, GeometryDefinition = geometryDefinition, CoordinateExtractor = coordinateExtractor
            };
            var tabItem = new MelvolinTabItem { Header = name, MelvolinView = new MelvolinUserControl(viewModel) };
            var fieldCount = 0;
            foreach (var fieldDefinition in fieldDefinitions)
            {
                viewModel.Attributes.AddAttribute(fieldDefinition.FieldName,
                    MelvolinTableModel.GetAttributeFormat(fieldDefinition.FieldType));
                fieldCount++;
            }

            Array records = new object[rows.Count, fieldCount];
            for (var i = 0; i < rows.Count; i++)
            {
                for (var j = 0; j < fieldCount; j++)
                {
                    records.SetValue(rows[i][j], i, j);
                }
            }

            viewModel.AppendRecords(ref records);
            AddTabItem(tabItem, true);
            viewModel.Refresh();
            ShowTabItem(tabItem);
        }

        private static void OnQualityScoreCalculated(object sender, QualityScoreEventArgs evt)
        {
            TableViewDockpaneViewModel.GetInstance()?.AddQualityResult(evt.Result);
        }

        /// <summary>
        /// Adds the exported dataset to the active map, as a feature layer or a standalone table,
        /// and connects the tab to it when the export asks for it.
        /// </summary>
        private async void OnTableExported(object sender, TableExportedEventArgs evt)
        {
            var map = MapView.Active?.Map;
            if (null == map)
            {
                ArcGIS.Desktop.Framework.Dialogs.MessageBox.Show(LocalizationResources.NoMapExists,
                    LocalizationResources.MessageBoxCaption);
                return;
            }

            var result = evt.ExportResult;
            var uri = new Uri(result.ConnectionPath);
            var mapMember = await QueuedTask.Run(() => result.IsLayer
                ? (MapMember)LayerFactory.Instance.CreateFeatureLayer(uri, map)
                : StandaloneTableFactory.Instance.CreateStandaloneTable(uri, map));
            if (result.ShouldBeRegistered)
            {
                MelvolinTableModel.GetInstance().Register(mapMember,
                    TabItems.First(tabItem => tabItem.MelvolinView.ViewModel == sender));
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
