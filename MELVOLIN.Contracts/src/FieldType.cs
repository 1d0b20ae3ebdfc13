namespace MELVOLIN.Contracts;

/// <summary>
/// The type of a field. The scalar members keep the numbers of the Pro SDK's field types, because
/// the add-in and the workflow cast between the two enums.
/// </summary>
public enum FieldType
{
    SmallInteger = 0,
    Integer = 1,
    Single = 2,
    Double = 3,
    String = 4,
    Date = 5,
    OID = 6,
    Geometry = 7,
    Blob = 8,
    Raster = 9,
    GUID = 10,
    GlobalID = 11,
    XML = 12,
    /// <summary>Text written into a text field of fixed length.</summary>
    Text = 100,
    /// <summary>The row id of the table view; it gets no column in a geodatabase.</summary>
    RowID = 101,
    /// <summary>A relation to another row; it gets no column in a geodatabase.</summary>
    RelativeRow = 102
}
