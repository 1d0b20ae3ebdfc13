/*
 * Writes a fixed JSON data set to a temporary file, starts an Open311Server on a free loopback
 * port to serve it, and exposes the server's base address as Endpoint. Test classes share one
 * instance through xunit's class fixture. Dispose shuts the server down and then deletes the file.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace MELVOLIN.Tests.Open311;

/// <summary>
/// Starts the Open311 stand-in server on 127.0.0.1 and a free port, over a data file it writes.
/// </summary>
public sealed class Open311ServerFixture : IDisposable
{
    /// <summary>
    /// The data names two services, 001 and 002, and six requests. Request 3 uses code 003, which
    /// is not a listed service, and the first request with code 004 has no service_request_id.
    /// </summary>
    internal const string Data = """
    {
      "jurisdiction_id": "127.0.0.1",
      "services": [
        { "service_code": "001", "service_name": "Pothole" },
        { "service_code": "002", "service_name": "Streetlight out" }
      ],
      "requests": [
        { "service_request_id": "1", "status": "open", "service_code": "001", "service_name": "Pothole", "requested_datetime": "2026-11-02T08:15:00Z", "lat": 52.5, "long": 13.4 },
        { "service_request_id": "2", "status": "closed", "service_code": "002", "service_name": "Streetlight out", "requested_datetime": "2026-11-05T18:40:00Z", "lat": 52.6, "long": 13.3 },
        { "service_request_id": "3", "status": "open", "service_code": "003", "requested_datetime": "2026-11-20T12:00:00Z" },
        { "service_request_id": "4", "status": "open", "service_code": "001", "service_name": "Pothole", "requested_datetime": "2026-12-01T07:30:00Z" },
        { "status": "open", "service_code": "004", "requested_datetime": "2026-12-02T07:30:00Z" },
        { "service_request_id": "6", "status": "open", "service_code": "004", "requested_datetime": "2026-12-03T07:30:00Z" }
      ]
    }
    """;

    private readonly string _dataFile = Path.GetTempFileName();
    private readonly global::Open311Server.Open311Server _server;

    public Open311ServerFixture()
    {
        File.WriteAllText(_dataFile, Data);
        // Binding to port 0 lets the operating system pick a free port. The probe listener is
        // stopped again so the server can bind that same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // The trailing slash makes relative paths such as "missing/" resolve below the root rather
        // than replace its last segment.
        Endpoint = new Uri($"http://127.0.0.1:{port}/");
        _server = new global::Open311Server.Open311Server(Endpoint.ToString(), _dataFile);
        _server.Start();
    }

    public Uri Endpoint { get; }

    public void Dispose()
    {
        // The server is disposed before its data file is deleted.
        _server.Dispose();
        File.Delete(_dataFile);
    }
}
