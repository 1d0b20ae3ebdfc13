/*
 * Base node of the coordinate-system tree, holding the name, display name, category and parent
 * link shared by categories, regions and single coordinate systems. IsSelected, IsVisible and
 * IsExpanded raise PropertyChanged so that WPF bindings can follow selection, visibility and
 * expansion.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MELVOLIN.UI.Model
{
	public class CoordSystemBase : INotifyPropertyChanged, ICoordSystem
	{
		#region Constructor 

		/// <summary>
		/// Sets only Name and the parent, so Displayname and Category stay null until a subclass or
		/// caller fills them.
		/// </summary>
		public CoordSystemBase(CoordSystemBase parentCoordSystem, string name)
		{
			this.Name = name;
			this.ParentCoordSystem = parentCoordSystem;
		}

		public string Displayname { get; set; }

		public string Category { get; set; }
        public CoordSystemBase()
        {
        }
        #endregion

        #region Parameters
        public ICoordSystem ParentCoordSystem { get; set; }

		public string Name { get; set; }

		bool _isSelected;
		public bool IsSelected
		{
			get { return _isSelected; }
			// Setters raise PropertyChanged on every assignment, even when the value is unchanged.
			set
			{
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
		}
		/// <summary>
		/// Starts true, so a new node is shown until something hides it.
		/// </summary>
		bool _isVisible = true;
		public bool IsVisible
		{
			get { return _isVisible; }
			set
			{
			    _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
		}

        bool _isExanded;
        public bool IsExpanded
        {
            get { return _isExanded; }
            set
            {
                _isExanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

		/// <summary>
		/// Event Raised when a property is changed
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// OnPropertyChanged event
		/// </summary>
		/// <param name="propName">Property name</param>
        private void OnPropertyChanged(string propName = "")
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propName));
			}
		}
        #endregion
    }
}
