// Stand-in for an Open311 GeoReport v2 server: serves services.json and requests.json from a
// JSON data file, on an address given on the command line. Tests start it in-process.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Open311Server;

/// <summary>
/// Data file: { "jurisdiction_id": optional, "page_size": optional, "services": [...],
/// "requests": [...] }. Services and requests are served as the file holds them. Where the file
/// names a jurisdiction, the service list asks for it and a query naming another gets 404.
/// </summary>
public sealed class Open311Server : IDisposable
{
    private readonly HttpListener _listener = new HttpListener();
    private readonly JsonObject _data;
    private readonly string _basePath;

    public Open311Server(string prefix, string dataFile)
    {
        _data = JsonNode.Parse(File.ReadAllText(dataFile))!.AsObject();
        prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
        _basePath = new Uri(prefix).AbsolutePath;
        _listener.Prefixes.Add(prefix);
    }

    public static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: Open311Server http://127.0.0.1:<port>/ <data.json>");
            return 2;
        }

        using var server = new Open311Server(args[0], args[1]);
        server.Start();
        Console.WriteLine($"Open311 server on {args[0]}, Ctrl+C stops it");
        Task.Delay(-1).Wait();
        return 0;
    }

    public void Start()
    {
        _listener.Start();
        Task.Run(Serve);
    }

    public void Dispose() => _listener.Close();

    private async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }

            var (status, body) = Answer(context.Request);
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = (int)status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }
    }

    private (HttpStatusCode, string) Answer(HttpListenerRequest request)
    {
        var query = request.QueryString;
        var jurisdiction = (string)_data["jurisdiction_id"];
        var path = request.Url!.AbsolutePath.Substring(_basePath.Length);
        if (jurisdiction != null && query["jurisdiction_id"] == null && path == "services.json")
        {
            return (HttpStatusCode.BadRequest, Error(400, "jurisdiction_id required"));
        }

        if (jurisdiction != null && query["jurisdiction_id"] != null && query["jurisdiction_id"] != jurisdiction)
        {
            return (HttpStatusCode.NotFound, Error(404, "jurisdiction_id not found"));
        }

        switch (path)
        {
            case "services.json":
                return (HttpStatusCode.OK, (_data["services"] ?? new JsonArray()).ToJsonString());
            case "requests.json":
                return Requests(query);
            default:
                return (HttpStatusCode.NotFound, Error(404, "not found"));
        }
    }

    private (HttpStatusCode, string) Requests(System.Collections.Specialized.NameValueCollection query)
    {
        var codes = query["service_code"]?.Split(',');
        var states = query["status"]?.Split(',');
        DateTimeOffset start, end;
        if (!TryDate(query["start_date"], DateTimeOffset.MinValue, out start) ||
            !TryDate(query["end_date"], DateTimeOffset.MaxValue, out end))
        {
            return (HttpStatusCode.BadRequest, Error(400, "invalid date"));
        }

        var found = (_data["requests"] ?? new JsonArray()).AsArray().Where(r =>
        {
            if (codes != null && !codes.Contains((string)r!["service_code"])) return false;
            if (states != null && !states.Contains((string)r!["status"], StringComparer.OrdinalIgnoreCase)) return false;
            // Without a start_date or an end_date, every request that passes the code and status
            // filters is served, whatever its date. A GeoReport v2 server instead limits such a
            // query to the most recent 90 days.
            if (query["start_date"] == null && query["end_date"] == null) return true;
            var requested = (string)r!["requested_datetime"];
            if (requested == null) return false;
            var at = DateTimeOffset.Parse(requested, CultureInfo.InvariantCulture);
            return start <= at && at <= end;
        });

        // Pages count from 1; page 0 is the first page, and without a page every request is sent.
        if (query["page"] != null)
        {
            if (!long.TryParse(query["page"], out var page))
            {
                return (HttpStatusCode.BadRequest, Error(400, "invalid page"));
            }

            var size = (int?)_data["page_size"] ?? 50;
            found = found.Skip((int)(Math.Max(page, 1) - 1) * size).Take(size);
        }

        return (HttpStatusCode.OK, new JsonArray(found.Select(r => r!.DeepClone()).ToArray()).ToJsonString());
    }

    private static bool TryDate(string text, DateTimeOffset missing, out DateTimeOffset value)
    {
        value = missing;
        return text == null || DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture,
            DateTimeStyles.AssumeUniversal, out value);
    }

    private static string Error(int code, string description) =>
        new JsonArray(new JsonObject { ["code"] = code, ["description"] = description }).ToJsonString();
}
