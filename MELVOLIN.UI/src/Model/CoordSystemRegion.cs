/*
 * A tree node that groups coordinate systems under a named region. Its CoordSystems list stays
 * null until a caller assigns it.
 */
using System.Collections.ObjectModel;

namespace MELVOLIN.UI.Model
{
    internal class CoordSystemRegion : CoordSystemBase, ICoordSytemCollection
    {
        public CoordSystemRegion(CoordSystemBase parentCoordSystem, string name) : base(parentCoordSystem, name)
        {
            Displayname = name;
        }
        public CoordSystemRegion()
        {

        }
        public ObservableCollection<ICoordSystem> CoordSystems { get; set; }
    }
}
