using System;
using System.Windows.Controls;
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Framework.Controls;
using MELVOLIN.Datasources;
using MELVOLIN.Pro.Module.ViewModel;
using NLog;

namespace MELVOLIN.Pro.Module.View
{
    /// <summary>
    /// Interaction logic for Open311QueryTablesourceView.xaml
    /// </summary>
    public partial class Open311QueryTablesourceView
    {
        public Open311QueryTablesourceView(Open311Tablesource tableSource)
        {
            InitializeComponent();
            // If the view model throws, the error is logged and the view stays without a
            // DataContext, so the control shows unbound.
            try
            {
                DataContext = new Open311QueryTableViewModel(tableSource);
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex.Message);
            }
        } 
        /// <summary>
        /// Builds a view model with no table source on every read.
        /// </summary>
        internal Open311QueryTableViewModel DesignTimeViewModel => new Open311QueryTableViewModel(null);
    }
}
