/*
 * ICoordSystem carries a tree node's name, parent link, category, and its selection, visibility
 * and expansion flags, while ICoordSytemCollection exposes a node's children.
 */
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Text.Json.Serialization;

namespace MELVOLIN.UI.Model
{
	public interface ICoordSystem
	{
		public string Name { get; set; }

		public ICoordSystem ParentCoordSystem { get; set; }

		bool IsSelected { get; set; }

		bool IsVisible { get;  set;}

		bool IsExpanded { get; set; }

        public string Category { get; set; }
	}

	public interface ICoordSytemCollection
	{
		ObservableCollection<ICoordSystem> CoordSystems { get; set; }
	}
}
