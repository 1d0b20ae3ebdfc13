using System.Collections.ObjectModel;

namespace MELVOLIN.UI.Model
{
    /// <summary>
    /// A named collection of <see cref="CoordSystemBase"/> objects.
    /// </summary>
    internal class CoordSystemCategory : CoordSystemBase, ICoordSytemCollection
    {
        /// <summary>
        /// The category name is used as both Name and Category.
        /// </summary>
        public CoordSystemCategory(CoordSystemBase parentCoordSystem, string category) : base(parentCoordSystem, category)
        {
            this.Category = category;
        }

        /// <summary>
        /// Checks the given Spatial reference already exists in favorites list.
        /// </summary>
        public bool Exists(int wkid)
        {
            for (int i = 0; i < CoordSystems.Count; i++)
            {
                if (CoordSystems[i] is CoordSystemInfo cs && cs.Wkid == wkid)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Gets or sets the collection of child <see cref="CoordSystemBase"/> objects in this category.
        /// </summary>
        public ObservableCollection<ICoordSystem> CoordSystems { get; set; }
    }
}
