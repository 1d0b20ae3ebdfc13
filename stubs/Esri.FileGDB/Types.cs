// Stand-in for the File Geodatabase API: field and geometry definitions, spatial references, point
// shapes, enumerations and the error it raises.
using System;

namespace Esri.FileGDB
{
    /// <summary>
    /// Declares the field, geometry and shape kinds, the error the geodatabase code throws, spatial
    /// reference and field definitions, and a point shape whose Copy gives a separate point for
    /// Row.SetGeometry to store.
    /// </summary>
    public enum FieldType
    {
        FieldTypeSmallInteger = 0,
        FieldTypeInteger,
        FieldTypeSingle,
        FieldTypeDouble,
        FieldTypeString,
        FieldTypeDate,
        FieldTypeOID,
        FieldTypeGeometry,
        FieldTypeBlob,
        FieldTypeRaster,
        FieldTypeGUID,
        FieldTypeGlobalID,
        FieldTypeXML
    }

    public enum GeometryType
    {
        GeometryNone = 0,
        GeometryPoint,
        GeometryPolyline,
        GeometryPolygon
    }

    public enum ShapeType
    {
        ShapeNull = 0,
        ShapePoint
    }

    public enum RowInstance
    {
        Unique,
        Recycle
    }

    public class FileGDBException : Exception
    {
        public FileGDBException(string message) : base(message)
        {
        }
    }

    public class SpatialReference
    {
        public string spatialReferenceText;
        public int spatialReferenceID;
        public double xFalseOrigin;
        public double yFalseOrigin;
        public double xyResolution;
        public double xyTolerance;
    }

    /// <summary>
    /// An entry of the library's coordinate system catalog.
    /// </summary>
    public class SpatialReferenceInfo
    {
        public int auth_srid;
        public string srtext;

        /// <summary>
        /// The stand-in carries no coordinate system catalog, so no id is found in it.
        /// </summary>
        public static SpatialReferenceInfo FindSpatialReferenceBySRID(int auth_srid) => null;
    }

    public class GeometryDef
    {
        public GeometryType geometryType;
        public SpatialReference spatialReference;
    }

    public class FieldDef
    {
        public string Name { get; set; }

        public string Alias { get; set; }

        public FieldType Type { get; set; }

        public int Length { get; set; }

        public GeometryDef geometryDef { get; set; }
    }

    public class Point
    {
        public double x;
        public double y;
    }

    public abstract class ShapeBuffer
    {
        public ShapeType shapeType { get; protected set; }

        internal abstract ShapeBuffer Copy();
    }

    public class PointShapeBuffer : ShapeBuffer
    {
        public Point point { get; set; }

        public void Setup(ShapeType type) => shapeType = type;

        internal override ShapeBuffer Copy() =>
            new PointShapeBuffer { shapeType = shapeType, point = new Point { x = point.x, y = point.y } };
    }
}
