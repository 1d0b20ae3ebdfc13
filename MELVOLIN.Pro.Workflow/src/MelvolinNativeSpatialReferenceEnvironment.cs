/*
 * Resolves a well-known ID to a File Geodatabase spatial reference. Lookup first asks the
 * library's coordinate system catalog and builds a reference from its authority code and text.
 * Only if the catalog returns nothing does it fall back to a static table seeded with WGS 1984
 * under 4326. An ID found in neither place gives null.
 */
using System.Collections.Generic;
using Esri.FileGDB;
using static Esri.FileGDB.SpatialReferenceInfo;

namespace MELVOLIN.Pro.Workflow
{
	internal static class MelvolinNativeSpatialReferenceEnvironment
	{
		// Internal known spatial references.
		private static readonly IDictionary<int, SpatialReference> SpatialReferences = new Dictionary<int, SpatialReference>();

		/// <summary>
		/// The static constructor runs once before first use, so the fallback table always holds
		/// the WGS 1984 entry.
		/// </summary>
		static MelvolinNativeSpatialReferenceEnvironment()
		{
			// Add in defaults.
			var defaultSpatialReference = CreateWgs84();
			SpatialReferences.Add(defaultSpatialReference.spatialReferenceID, defaultSpatialReference);
		}

		internal static SpatialReference GetSpatialReference(int wkid)
		{
			// First attempt to use from coordinate system catalog.
			var spatialReferenceInfo = FindSpatialReferenceBySRID(wkid);
			if (spatialReferenceInfo != null)
			{
				return CreateSpatialReference(spatialReferenceInfo);
			}
			
			// Next check if a known spatial reference.
			if (SpatialReferences.ContainsKey(wkid))
			{
				return SpatialReferences[wkid];
			}

			// We don't know it.
			return null;
		}

		private static SpatialReference CreateSpatialReference(SpatialReferenceInfo referenceInfo)
		{
			return new SpatialReference
			{
				spatialReferenceID = referenceInfo.auth_srid,
				spatialReferenceText = referenceInfo.srtext
			};
		}

        /// <summary>
        /// Origin, resolution and tolerance are fixed here, while references built from the catalog
        /// carry only an ID and text.
        /// </summary>
        private static SpatialReference CreateWgs84()
        {
            return new SpatialReference()
            {
                spatialReferenceText = "GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137.0,298.257223563]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]",
                spatialReferenceID = 4326,
                xFalseOrigin = -400,
                yFalseOrigin = -400,
                xyResolution = 1E-09,
                xyTolerance = 8.98315E-09,
            };
		}
	}
}
