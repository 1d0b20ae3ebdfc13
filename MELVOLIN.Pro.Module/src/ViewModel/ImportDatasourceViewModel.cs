/*
 * Builds the list of importable data sources, grouped by type, from which a table source is
 * selected. When the network model reports a connection, the constructor adds one Open311 group
 * holding a fixed set of service endpoints; otherwise the list stays empty. Each endpoint becomes
 * a table source with an icon and a query control, and endpoints that fail to build are left out.
 * The selected table source is kept for binding and raises change notifications.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;
using MELVOLIN.Datasources;
using MELVOLIN.Pro.Module.Model;
using MELVOLIN.Pro.Module.View;


namespace MELVOLIN.Pro.Module.ViewModel
{
    /// <summary>
    /// ViewModel class that provides the datasource configuration.
    /// </summary>
    internal class ImportDatasourceViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<MelvolinDatasourceType> _datasourceTypes;
        private readonly NetworkModel _networkModel;
        private MelvolinTablesource _selectedTablesource;

        internal ImportDatasourceViewModel()
        {
            _datasourceTypes = new ObservableCollection<MelvolinDatasourceType>();
            _networkModel = new NetworkModel();
            // Open311 sources need network access, so when offline the DatasourceTypes collection
            // is empty rather than null.
            if (_networkModel.IsConnected)
            {
                _datasourceTypes.Add(AddOpen311DataSources());
            }
        }

        /// <summary>
        /// Adds the open311 data sources.
        /// </summary>
        /// <returns>MelvolinDatasourceType.</returns>
        private MelvolinDatasourceType AddOpen311DataSources()
        {
            // One group named Open311 collects five endpoints, all added without a jurisdiction
            // id.
            var open311Type = new MelvolinDatasourceType
            {
                Name = "Open311"
            };

            AddOpen311DataSource(open311Type, "Stadt Bonn",
                new Uri("https://anliegen.bonn.de/georeport/v2"));
            AddOpen311DataSource(open311Type, "Stadt Köln",
                new Uri("https://sags-uns.stadt-koeln.de/georeport/v2"));
            AddOpen311DataSource(open311Type, "Stadt Giessen",
                new Uri("https://maengelmelder.giessen.de/georeport/v2"));
            AddOpen311DataSource(open311Type, "Stadt Siegburg",
                new Uri("http://anliegen.siegburg.de/georeport/v2"));
            AddOpen311DataSource(open311Type, "Stadt Annaberg-Buchholz",
                new Uri("http://anliegen.annaberg-buchholz.de/georeport/v2"));
            return open311Type;
        }

        /// <summary>
        /// Adds the open311 data source.
        /// </summary>
        /// <param name="datasourceType">Type of the datasource.</param>
        /// <param name="name">The name.</param>
        /// <param name="endpoint">The endpoint.</param>
        /// <param name="jurisdictionId">The jurisdiction identifier.</param>
        private void AddOpen311DataSource(MelvolinDatasourceType datasourceType,
            string name,
            Uri endpoint,
            string jurisdictionId = null)
        {
            try
            {
                // Any exception while creating the table source, its icon or its query control
                // lands in the empty catch, so that endpoint is simply missing from the group.
                var open311Tablesource = new Open311Tablesource(name, endpoint, jurisdictionId);

                var tablesource = new MelvolinTablesource
                {
                    Name = name,
                    Icon = new BitmapImage(new Uri("pack://application:,,,/MELVOLIN.Pro.Module;component/Images/Modern_UI_Icons/light/appbar.city.png")),
                    TableSource = open311Tablesource,
                    QueryControl = new Open311QueryTablesourceView(open311Tablesource)
                };
                // A source is added only when its query control ended up with a DataContext; a
                // control without one is dropped, just like one that failed.
                if (tablesource.QueryControl.DataContext != null)
                {
                    datasourceType.TableSources.Add(tablesource);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Gets or sets the datasource types.
        /// </summary>
        /// <value>The datasource types.</value>
        public ObservableCollection<MelvolinDatasourceType> DatasourceTypes
        {
            get => _datasourceTypes;
            set
            {
                // There is no equality check here or in SelectedTablesource, so assigning the same
                // value still raises PropertyChanged.
                _datasourceTypes = value;
                OnPropertyChanged(nameof(DatasourceTypes));
            }
        }

        /// <summary>
        /// Gets or sets the selected tablesource.
        /// </summary>
        /// <value>The selected tablesource.</value>
        public MelvolinTablesource SelectedTablesource
        {
            get => _selectedTablesource;
            set
            {
                _selectedTablesource = value;
                OnPropertyChanged(nameof(SelectedTablesource));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
