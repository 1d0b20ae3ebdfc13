/*
 * A single coordinate system in the tree, carrying its WKID, WKT text, and its unit, prime
 * meridian, datum and spheroid details. ToString gives the WKT for projected systems and a
 * labelled multi-line summary for all others.
 */
using MELVOLIN.UI.Resources;
using System;

namespace MELVOLIN.UI.Model
{
    internal class CoordSystemInfo : CoordSystemBase
    {
        #region Constructors
        /// <summary>
        /// Copies the descriptive fields only. ParentCoordSystem stays null and the flags keep
        /// their defaults, so the copy starts visible, unselected and collapsed.
        /// </summary>
        public CoordSystemInfo(CoordSystemInfo coordSystem)
		{
			Displayname = coordSystem.Displayname;
			Wkid = coordSystem.Wkid;
			Wkt = coordSystem.Wkt;
			Category = coordSystem.Category;
			Unit = coordSystem.Unit;
			Primem = coordSystem.Primem;
			Datum = coordSystem.Datum;
			Speroid = coordSystem.Speroid;
			Name = coordSystem.Name;
		}

		public CoordSystemInfo(CoordSystemBase parentCoordSystem, string name)
		{
			this.Name = name;
			Displayname = name;
			ParentCoordSystem = parentCoordSystem;
		}

		public CoordSystemInfo()
		{
		}
		#endregion

        #region Methods

        public int Wkid { get; set; }

		public string Wkt { get; set; }

		public string Unit { get; set; }

		public string Primem { get; set; }

		public string Datum { get; set; }

		public string Speroid { get; set; }

		/// <summary>
		/// Read from resources when the instance is created, so it follows the UI culture of that
		/// moment.
		/// </summary>
		readonly string projCategory = CoordSystemResources.Projected;

		public override string ToString()
		{
			if (string.Equals(Category, projCategory, StringComparison.CurrentCultureIgnoreCase))
			{
				return Wkt;
			}
			else
			{
				var msg = "";

				msg += Displayname + "\r\n";
				msg += $"{CoordSystemResources.WKID}: " + Wkid + "\r\n";
				msg += "\r\n";
				msg += $"{CoordSystemResources.AngularUnit}: " + Unit + "\r\n";
				msg += $"{CoordSystemResources.PrimeMeridian}: " + Primem + "\r\n";
				msg += $"{CoordSystemResources.Date}: " + Datum + "\r\n";
				msg += $"{CoordSystemResources.Spheroid}: " + Speroid + "\r\n";
				return msg;
			}
        }
		#endregion
    }
}
