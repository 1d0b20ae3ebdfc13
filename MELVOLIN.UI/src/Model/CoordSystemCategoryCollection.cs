using System.Collections.ObjectModel;

namespace MELVOLIN.UI.Model
{
    /// <summary>
    /// Top-level list of categories that back the picker tree.
    /// </summary>
    internal class CoordSystemCategoryCollection : ObservableCollection<CoordSystemCategory>
    {
        /// <summary>
        /// Returns the first CoordSystemInfo with the WKID specified,
        /// searching categories and their regions.
        /// </summary>
        /// <param name="wkid">
        /// The well-known ID.
        /// </param>
        /// <returns>
        /// Returns a CoordSystemInfo.
        /// Will be null if no matching item is found.
        /// </returns>
        public CoordSystemInfo Find(int wkid)
        {
            foreach (CoordSystemCategory item in this)
            {
                foreach (ICoordSystem coord in item.CoordSystems)
                {
                    if (coord is CoordSystemRegion)
                    {
                        // Region children are cast directly, so a region must contain only leaf
                        // systems.
                        foreach (ICoordSystem x in ((CoordSystemRegion)coord).CoordSystems)
                        {
                            if (((CoordSystemInfo)x).Wkid == wkid)
                                return x as CoordSystemInfo;
                        }
                    }
                    else
                    {
                        if (((CoordSystemInfo)coord).Wkid == wkid)
                        return coord as CoordSystemInfo;
                    }

                }
                
            }

            return null;
        }

        /// <summary>
        /// Returns the first CoordSystemCategory with the name specified.
        /// </summary>
        /// <param name="name">
        /// The category name.
        /// </param>
        /// <returns>
        /// Returns a CoordSystemCategory.
        /// Will be null if no matching item is found.
        /// </returns>
        public CoordSystemCategory Get(string name)
        {
            foreach (CoordSystemCategory item in this)
            {
                // The comparison is exact and case-sensitive.
                if (item.Name == name)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
