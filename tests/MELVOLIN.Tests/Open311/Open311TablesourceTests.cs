/*
 * Reads Open311Tablesource rows through its IRowCursor against the shared local server. The tests
 * check the field schema, cursor field lookup, one query per configured service code, and the date
 * and state filters. They also check that an empty answer yields no rows, and that a request
 * without an id is skipped while the rows after it keep their numbering. ReadAll drains a cursor
 * into object arrays and disposes the cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELVOLIN.Contracts;
using MELVOLIN.Datasources;
using Xunit;

namespace MELVOLIN.Tests.Open311;

public class Open311TablesourceTests : IClassFixture<Open311ServerFixture>
{
    private readonly Open311ServerFixture _server;

    public Open311TablesourceTests(Open311ServerFixture server) => _server = server;

    private static List<object[]> ReadAll(IRowCursor cursor, int fieldCount)
    {
        var rows = new List<object[]>();
        using (cursor)
        {
            while (cursor.MoveNext())
            {
                // Only the first fieldCount columns are read, by index, so callers can ask for
                // fewer columns than the schema has.
                rows.Add(Enumerable.Range(0, fieldCount).Select(i => cursor.Current.GetValue(i)).ToArray());
            }
        }

        return rows;
    }

    [Fact]
    public void RowsFollowTheSchemaWithOneQueryPerServiceCode()
    {
        // The codes are queried in list order, and with State "open" this yields request 3 for
        // code 003, then requests 1 and 4 for code 001.
        var source = new Open311Tablesource("Requests", _server.Endpoint, null)
        {
            ServiceCodes = new List<string> { "003", "001" },
            State = "open"
        };

        var names = source.FieldDefinitions.Select(f => f.FieldName).ToList();
        Assert.Equal(new[] { "ID", "ServiceID", "Latitude", "Longitude", "Status" }, names.Take(5));
        // Each field's FieldIndex equals its position in FieldDefinitions.
        Assert.Equal(Enumerable.Range(0, names.Count), source.FieldDefinitions.Select(f => f.FieldIndex));
        Assert.Equal(FieldType.Date, source.FieldDefinitions[names.IndexOf("Requested")].FieldType);

        var cursor = source.Rows;
        // The lookup of "code" finds the "Code" field, so FindField ignores case.
        Assert.Equal(names.IndexOf("Code"), cursor.FindField("code"));
        var rows = ReadAll(cursor, names.Count);

        // Rows come grouped by service code in list order, numbered from 1.
        Assert.Equal(new[] { "3", "1", "4" }, rows.Select(r => (string)r[1]));
        // Column 0 is a running row number of type long. The request id is held as a string in
        // column 1.
        Assert.Equal(new object[] { 1L, 2L, 3L }, rows.Select(r => r[0]));
        // rows[1] is request 1, whose longitude is 13.4 in the data.
        Assert.Equal(13.4, rows[1][names.IndexOf("Longitude")]);
        Assert.Equal("Pothole", rows[1][names.IndexOf("Name")]);
    }

    [Fact]
    public void DatesAndStateFilterTheRows()
    {
        // From 3 November to 30 November only requests 2 (5 November) and 3 (20 November) qualify,
        // and the closed state leaves request 2 alone.
        var source = new Open311Tablesource("Requests", _server.Endpoint, null)
        {
            StartDate = new DateTime(2026, 11, 3, 0, 0, 0, DateTimeKind.Utc),
            EndDate = new DateTime(2026, 11, 30, 0, 0, 0, DateTimeKind.Utc),
            State = "closed"
        };

        var row = Assert.Single(ReadAll(source.Rows, source.FieldDefinitions.Count));
        Assert.Equal("2", row[1]);
        Assert.Equal("Streetlight out", row[source.Rows.FindField("Name")]);
    }

    [Fact]
    public void AnEmptyResultGivesNoRowsAndARequestWithoutIdIsSkipped()
    {
        var empty = new Open311Tablesource("Requests", _server.Endpoint, null) { ServiceCodes = new List<string> { "999" } };
        // Code 999 matches no request, so the cursor ends at once.
        Assert.Empty(ReadAll(empty.Rows, 2));

        // The first request of code 004 has no id; the second one still comes, as row 1.
        var broken = new Open311Tablesource("Requests", _server.Endpoint, null) { ServiceCodes = new List<string> { "004" } };
        // The row number is 1 even though this is the second request of code 004, because the
        // skipped request does not use up a number.
        Assert.Equal(new object[] { 1L, "6" }, Assert.Single(ReadAll(broken.Rows, 2)));

        // Without service codes every request with an id is read.
        var all = new Open311Tablesource("Requests", _server.Endpoint, null);
        // Request ids follow data file order, and the request that has no id leaves no row.
        Assert.Equal(new[] { "1", "2", "3", "4", "6" }, ReadAll(all.Rows, 2).Select(r => (string)r[1]));
    }
}
