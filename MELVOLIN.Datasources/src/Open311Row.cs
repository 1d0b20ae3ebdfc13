/*
 * Exposes one Open311 request as a row whose columns are the object id followed by seventeen
 * request properties. Open311Cursor builds each row with its running id, and both the cursor and
 * Open311Tablesource take column names, types and order from GetSchema. The two GetValue overloads
 * are hand-kept copies of that order, one keyed by field name and one by position. Both return
 * null for any name or position they do not handle.
 */
using System.Collections.Generic;
using MELVOLIN.Contracts;
using MELVOLIN.Open311.Model;

namespace MELVOLIN.Datasources;

internal class Open311Row : IRow
{
    /// <summary>
    /// Set by the cursor from its count of rows that have an id, not taken from the request; the ID
    /// column returns it.
    /// </summary>
    private readonly long _oid;
    /// <summary>
    /// Neither GetValue overload checks this for null; the cursor only builds a row for a non-null
    /// request.
    /// </summary>
    private readonly Open311Request _request;

    internal Open311Row(long oid, Open311Request request)
    {
        _oid = oid;
        _request = request;
    }

    public long GetObjectId() => _oid;

    /// <summary>
    /// Names are matched exactly, with case, unlike the cursor's FindField, which ignores case.
    /// Both "ServiceId" and "ServiceID" return the service request id, and every other case uses
    /// the schema's FieldName. A name that differs only in case, such as "status", falls to the
    /// default and returns null.
    /// </summary>
    public object GetValue(string fieldName)
    {
        switch (fieldName)
        {
            case "ID": return _oid;
            case "ServiceId":
            case "ServiceID": return _request.ServiceRequestId;
            case "Latitude": return _request.Latitude;
            case "Longitude": return _request.Longitude;
            case "Status": return _request.Status;
            case "Notes": return _request.StatusNotes;
            case "Name": return _request.ServiceName;
            case "Code": return _request.ServiceCode;
            case "Description": return _request.Description;
            case "Responsible": return _request.AgencyResponsible;
            case "Notice": return _request.ServiceNotice;
            case "Requested": return _request.RequestedDateTime;
            case "Updated": return _request.UpdatedDateTime;
            case "Expected": return _request.ExpectedDateTime;
            case "Address": return _request.Address;
            case "AddressId": return _request.AddressId;
            case "ZipCode": return _request.ZipCode;
            case "MediaUrl": return _request.MediaUrl;
            default: return null;
        }
    }

    /// <summary>
    /// Positions follow GetSchema: for example, 11 returns RequestedDateTime for the Date column
    /// Requested. Anything outside 0 to 17 returns null, including the -1 that FindField gives for
    /// an unknown name.
    /// </summary>
    public object GetValue(int fieldIndex)
    {
        switch (fieldIndex)
        {
            case 0: return _oid;
            case 1: return _request.ServiceRequestId;
            case 2: return _request.Latitude;
            case 3: return _request.Longitude;
            case 4: return _request.Status;
            case 5: return _request.StatusNotes;
            case 6: return _request.ServiceName;
            case 7: return _request.ServiceCode;
            case 8: return _request.Description;
            case 9: return _request.AgencyResponsible;
            case 10: return _request.ServiceNotice;
            case 11: return _request.RequestedDateTime;
            case 12: return _request.UpdatedDateTime;
            case 13: return _request.ExpectedDateTime;
            case 14: return _request.Address;
            case 15: return _request.AddressId;
            case 16: return _request.ZipCode;
            case 17: return _request.MediaUrl;
            default: return null;
        }
    }

    /// <summary>
    /// Builds a new list on each call. FieldIndex is taken from fields.Count before each Add, so it
    /// equals the position in the list: ID is 0 and MediaUrl is 17. Reordering, inserting or
    /// removing an entry here means changing both GetValue switches to match.
    /// </summary>
    internal static IList<IFieldDefinition> GetSchema()
    {
        // FieldFormat is never set here, so it stays null on every definition, and OriginalName
        // equals FieldName in each entry.
        var fields = new List<IFieldDefinition>();

        fields.Add(new SimpleFielddefinition
            {
                OriginalName = "ID", FieldName = "ID", IsShapeField = false, FieldIndex = fields.Count,
                FieldType = FieldType.Integer
            }
        );

        // The schema name is "ServiceID"; GetValue(string) also answers to "ServiceId".
        fields.Add(new SimpleFielddefinition
        {
            OriginalName = "ServiceID", FieldName = "ServiceID", IsShapeField = false,
            FieldIndex = fields.Count, FieldType = FieldType.String
        });
        // IsShapeField is false on every entry, so the coordinates appear only as two Double
        // columns and not as a geometry field.
        fields.Add(new SimpleFielddefinition
        {
            OriginalName = "Latitude", FieldName = "Latitude", IsShapeField = false, FieldIndex = fields.Count,
            FieldType = FieldType.Double
        });
        fields.Add(new SimpleFielddefinition
        {
            OriginalName = "Longitude", FieldName = "Longitude", IsShapeField = false, FieldIndex = fields.Count,
            FieldType = FieldType.Double
        });
        fields.Add(new SimpleFielddefinition
        {
            OriginalName = "Status", FieldName = "Status", IsShapeField = false, FieldIndex = fields.Count,
            FieldType = FieldType.String
        });

        fields.Add(new SimpleFielddefinition
        {
            OriginalName = "Notes", FieldName = "Notes", IsShapeField = false, FieldIndex = fields.Count,
            FieldType = FieldType.String
        });

        fields.Add(new SimpleFielddefinition
        {
            OriginalName = "Name", FieldName = "Name", IsShapeField = false, FieldIndex = fields.Count,
            FieldType = FieldType.String
        });
        fields.Add(new SimpleFielddefinition
        {
            OriginalName = "Code", FieldName = "Code", IsShapeField = false, FieldIndex = fields.Count,
            FieldType = FieldType.String
        });
        fields.Add(new SimpleFielddefinition
        {
            OriginalName = "Description", FieldName = "Description", IsShapeField = false, FieldIndex = fields.Count,
            FieldType = FieldType.String
        });
        fields.Add(new SimpleFielddefinition
        {
            OriginalName = "Responsible", FieldName = "Responsible", IsShapeField = false, FieldIndex = fields.Count,
            FieldType = FieldType.String
        });
        fields.Add(new SimpleFielddefinition
        {
            OriginalName = "Notice", FieldName = "Notice", IsShapeField = false, FieldIndex = fields.Count,
            FieldType = FieldType.String
        });
        // Requested, Updated and Expected sit at indices 11 to 13 and are the only Date columns.
        fields.Add(new SimpleFielddefinition
        {
            OriginalName = "Requested", FieldName = "Requested", IsShapeField = false, FieldIndex = fields.Count,
            FieldType = FieldType.Date
        });
        fields.Add(new SimpleFielddefinition
        {
            OriginalName = "Updated", FieldName = "Updated", IsShapeField = false, FieldIndex = fields.Count,
            FieldType = FieldType.Date
        });
        fields.Add(new SimpleFielddefinition
        {
            OriginalName = "Expected", FieldName = "Expected", IsShapeField = false, FieldIndex = fields.Count,
            FieldType = FieldType.Date
        });
        fields.Add(new SimpleFielddefinition
        {
            OriginalName = "Address", FieldName = "Address", IsShapeField = false, FieldIndex = fields.Count,
            FieldType = FieldType.String
        });
        fields.Add(new SimpleFielddefinition
        {
            OriginalName = "AddressId", FieldName = "AddressId", IsShapeField = false, FieldIndex = fields.Count,
            FieldType = FieldType.String
        });
        fields.Add(new SimpleFielddefinition
        {
            OriginalName = "ZipCode", FieldName = "ZipCode", IsShapeField = false, FieldIndex = fields.Count,
            FieldType = FieldType.String
        });
        // MediaUrl is the last entry, at index 17, which is the highest case GetValue(int)
        // handles.
        fields.Add(new SimpleFielddefinition
        {
            OriginalName = "MediaUrl", FieldName = "MediaUrl", IsShapeField = false, FieldIndex = fields.Count,
            FieldType = FieldType.String
        });
        return fields;
    }
}
