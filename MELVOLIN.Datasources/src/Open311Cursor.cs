/*
 * Presents Open311 service requests, fetched through an Open311Client, as a forward-only row
 * cursor. The first MoveNext call runs one query round and keeps the result's enumerator; later
 * calls walk that enumerator and skip requests without a ServiceRequestId. The query used depends
 * on whether a date bound is set and whether service codes are given. Current wraps the request
 * under the enumerator in an Open311Row whose object id counts the accepted rows. FindField
 * resolves names against the same schema that Open311Row builds.
 */
using System;
using System.Collections.Generic;
using MELVOLIN.Contracts;
using MELVOLIN.Open311;
using MELVOLIN.Open311.Model;

namespace MELVOLIN.Datasources;

internal class Open311Cursor : IRowCursor
{
    /// <summary>
    /// Owned by the Open311Tablesource that made this cursor; Dispose does nothing with it.
    /// </summary>
    private readonly Open311Client _client;
    private bool _requested;
    /// <summary>
    /// Page sent with queries; starts at 0 and goes up by one per query round.
    /// </summary>
    private long _page;
    private IEnumerator<Open311Request> _enumerator;
    /// <summary>
    /// Counts the requests with an id seen so far and becomes the current row's object id, so the
    /// first such request gets 1.
    /// </summary>
    private long _oid;

    internal Open311Cursor(Open311Client client)
    {
        _client = client;
    }

    public void Dispose()
    {
    }

    internal DateTime? StartDate { get; set; }
    internal DateTime? EndDate { get; set; }
    internal IList<string> ServiceCodes { get; set; }
    internal string State { get; set; }

    public bool MoveNext()
    {
        if (!_requested)
        {
            try
            {
                IReadOnlyCollection<Open311Request> result;

                if (StartDate != null || EndDate != null)
                {
                    if (ServiceCodes != null && 0 < ServiceCodes.Count)
                    {
                        var requests = new List<Open311Request>();

                        // One query per code, all for the same page, with results joined in code
                        // order; a code whose query throws adds nothing and the others still run.
                        foreach (var serviceCode in ServiceCodes)
                        {
                            try
                            {
                                requests.AddRange(_client.QueryRequestsUsingDate(StartDate, EndDate, serviceCode, State, _page));
                            }
                            catch (Exception)
                            {
                            }
                        }

                        result = requests;
                        _page++;
                    }
                    else
                    {
                        try
                        {
                            result = _client.QueryRequestsUsingDate(StartDate, EndDate, null, State, _page++);

                        }
                        catch (Exception)
                        {
                            result = new List<Open311Request>();
                        }
                    }
                }
                else
                {
                    if (ServiceCodes != null && 0 < ServiceCodes.Count)
                    {
                        var requests = new List<Open311Request>();

                        foreach (var serviceCode in ServiceCodes)
                        {
                            try
                            {
                                requests.AddRange(_client.QueryRequests(serviceCode, State, _page));
                            }
                            catch (Exception)
                            {
                            }
                        }

                        result = requests;
                        _page++;
                    }
                    else
                    {
                        result = _client.QueryRequests(null, State, _page++);
                    }
                }

                // An empty or failed query returns before _requested is set, so a later call
                // queries again with the next page.
                if (result.Count < 1) return false;

                _enumerator = result.GetEnumerator();
            }
            catch (Exception)
            {
                return false;
            }

            _requested = true;

            if (_enumerator.MoveNext())
            {
                // A request with a null or empty ServiceRequestId is skipped.
                var hasId = !string.IsNullOrEmpty(_enumerator.Current?.ServiceRequestId);
                if (hasId) _oid++;
                // The recursive call takes the branch below because _requested is now true; for
                // example, requests A, (no id), B give A id 1 and B id 2.
                return hasId || MoveNext();
            }
            else
            {
                return false;
            }
        }

        if (_enumerator.MoveNext())
        {
            var hasId = !string.IsNullOrEmpty(_enumerator.Current?.ServiceRequestId);
            if (hasId) _oid++;
            return hasId || MoveNext();
        }
        else
        {
            return false;
        }
    }

    public int FindField(string fieldName)
    {
        // The match ignores case, and the returned position is the index GetValue(int) expects, or
        // -1 when nothing matches.
        var schema = Open311Row.GetSchema();
        for (var i = 0; i < schema.Count; i++)
        {
            if (string.Compare(fieldName, schema[i].FieldName, true) == 0)
            {
                return i;
            }
        }

        return -1;
    }

    public IRow Current
    {
        get
        {
            // Null until a MoveNext call has loaded requests.
            if (_enumerator == null) return null;
            var request = _enumerator.Current;
            if (request == null) return null;
            return new Open311Row(_oid, request);
        }
    }
}
