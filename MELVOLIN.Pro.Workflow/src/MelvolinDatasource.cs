using MELVOLIN.Contracts;

namespace MELVOLIN.Pro.Workflow
{
	/// <summary>
	/// Implements IDataset as plain settable properties; nothing here opens or checks the
	/// connection path or dataset name.
	/// </summary>
	public class MelvolinDatasource : IDataset
	{
		// Connection path of the dataset.
		public string ConnectionPath { get; set; }
		// Name of the dataset (for instance, name of the feature class or shapefile)
		public string DatasetName { get; set; }

        public string Name { get; set; }

        public bool IsLayer { get; set; }

        public object AsGpParameter { get; set; }
        /// <summary>
        /// Always returns false, so callers can never get a new layer from a selection through this
        /// type.
        /// </summary>
        public bool AddNewLayerFromSelection()
		{
			return false;
		}
	}
}
