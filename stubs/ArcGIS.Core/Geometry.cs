// Stand-in for the ArcGIS Pro SDK's geometry types (ArcGIS.Core.Geometry): points and spatial
// references, as plain values.
namespace ArcGIS.Core.Geometry
{
    public enum GeometryType
    {
        Unknown = 0,
        Point,
        Polyline,
        Polygon
    }

    /// <summary>
    /// A spatial reference, known by its well-known id.
    /// </summary>
    public class SpatialReference
    {
        internal SpatialReference(int wkid) => Wkid = wkid;

        public int Wkid { get; }
    }

    public static class SpatialReferenceBuilder
    {
        public static SpatialReference CreateSpatialReference(int wkid) => new SpatialReference(wkid);
    }

    public abstract class Geometry
    {
        public SpatialReference SpatialReference { get; internal set; }

        public abstract bool IsEmpty { get; }
    }

    public class MapPoint : Geometry
    {
        public double X { get; internal set; }

        public double Y { get; internal set; }

        public override bool IsEmpty => double.IsNaN(X) || double.IsNaN(Y);
    }

    public class MapPointBuilder : Internal.Geometry.GeometryBuilderBase<MapPoint>
    {
        private readonly MapPoint _point;

        public MapPointBuilder(double x, double y, SpatialReference spatialReference) =>
            _point = new MapPoint { X = x, Y = y, SpatialReference = spatialReference };

        public override MapPoint ToGeometry() => _point;
    }
}

namespace ArcGIS.Core.Internal.Geometry
{
    /// <summary>
    /// The host's internal geometry namespace; here it holds the builders' common base.
    /// </summary>
    public abstract class GeometryBuilderBase<T>
    {
        public abstract T ToGeometry();
    }
}
