/*
 * Turns an Open311 endpoint and jurisdiction into a named table source that uses Open311Row's
 * schema and holds its filters as settable properties. Its rows come from a new Open311Cursor each
 * time Rows is read.
 */
using System;
using System.Collections.Generic;
using MELVOLIN.Contracts;
using MELVOLIN.Open311;
using MELVOLIN.Open311.Model;

namespace MELVOLIN.Datasources;

/// <summary>
/// Implements the Open311 interface as a SimpleData ITableSource.
///
/// See https://wiki.open311.org/GeoReport_v2/
/// See https://wiki.open311.org/GeoReport_v2/Servers/Jurisdiction_list
/// </summary>
public class Open311Tablesource: ITableSource
{
    private readonly Open311Client _client;

    public Open311Tablesource(string name, Uri endpoint, string jurisdictionId)
    {
        FieldDefinitions = Open311Row.GetSchema();
        Name = name;
        _client = new Open311Client(endpoint, jurisdictionId);
    }

    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public IList<string> ServiceCodes { get; set; }
    public string State { get; set; }

    public IReadOnlyCollection<Open311ServiceRequestType> GetAvailableRequestTypes() => _client.GetRequestTypes();

    public string Name { get; }

    public IList<IFieldDefinition> FieldDefinitions { get; }

    /// <summary>
    /// Each read copies the current filters into a fresh cursor over the shared client, so later
    /// filter changes do not reach existing cursors, though the ServiceCodes list is passed by
    /// reference. An empty State is not copied, which leaves the cursor's State null.
    /// </summary>
    public IRowCursor Rows
    {
        get
        {
            var cursor = new Open311Cursor(_client);

            if (StartDate.HasValue)
            {
                cursor.StartDate = StartDate;
            }
            if (EndDate.HasValue)
            {
                cursor.EndDate = EndDate;
            }
            if (ServiceCodes != null)
            {
                cursor.ServiceCodes = ServiceCodes;
            }
            if (!string.IsNullOrEmpty(State))
            {
                cursor.State = State;
            }

            return cursor;
        }
    }
}
