/*
 * Tests the Open311 client against one local server that is shared by every test in the class.
 * They cover listing service types under a jurisdiction, filtering requests by service code,
 * status and date range, and reporting a non-200 answer as an HttpException that carries its
 * status code. One test reads a service definition straight from JSON, with no server involved.
 * The expected ids and names come from the data file the fixture writes.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.Json;
using MELVOLIN.Open311;
using MELVOLIN.Open311.Model;
using Xunit;

namespace MELVOLIN.Tests.Open311;

public class Open311ClientTests : IClassFixture<Open311ServerFixture>
{
    private readonly Open311ServerFixture _server;

    public Open311ClientTests(Open311ServerFixture server) => _server = server;

    [Fact]
    public void ServiceTypesSendTheConfiguredJurisdictionElseTheEndpointHost()
    {
        // The server names 127.0.0.1 as its jurisdiction and refuses any other.
        var byHost = new Open311Client(_server.Endpoint, null).GetRequestTypes();
        Assert.Equal(new[] { "001:Pothole", "002:Streetlight out" },
            byHost.Select(t => $"{t.ServiceCode}:{t.ServiceName}"));

        Assert.Equal(2, new Open311Client(_server.Endpoint, "127.0.0.1").GetRequestTypes().Count);

        var ex = Assert.Throws<HttpException>(() => new Open311Client(_server.Endpoint, "elsewhere").GetRequestTypes());
        Assert.Equal(HttpStatusCode.NotFound, ex.StatusCode);
    }

    [Fact]
    public void RequestsAreFilteredByServiceCodeStatusAndDates()
    {
        var client = new Open311Client(_server.Endpoint, null);

        // In the fixture data only requests 1 and 4 carry code 001, and request 2 is the only
        // closed one.
        Assert.Equal(new[] { "1", "4" }, client.QueryRequests("001").Select(r => r.ServiceRequestId));
        Assert.Equal(new[] { "2" }, client.QueryRequests(status: "closed").Select(r => r.ServiceRequestId));

        // An end date at midnight covers that whole day, so the request at 18:40 is in.
        var inRange = client.QueryRequestsUsingDate(
            new DateTime(2026, 11, 2, 0, 0, 0, DateTimeKind.Utc), new DateTime(2026, 11, 5, 0, 0, 0, DateTimeKind.Utc));
        // The range runs from 2 November to 5 November, which takes in request 1 at 08:15 on the
        // 2nd and request 2 on the 5th. Request 3 on the 20th falls outside it.
        Assert.Equal(new[] { "1", "2" }, inRange.Select(r => r.ServiceRequestId));

        var request = inRange.First();
        Assert.Equal("Pothole", request.ServiceName);
        Assert.Equal(52.5, request.Latitude);
        // RequestedDateTime is nullable, and it is converted to UTC first so the comparison holds
        // whatever kind the parsed value carries.
        Assert.Equal(new DateTime(2026, 11, 2, 8, 15, 0, DateTimeKind.Utc), request.RequestedDateTime.Value.ToUniversalTime());
    }

    [Fact]
    public void ANon200AnswerRaisesHttpExceptionWithItsStatusCode()
    {
        // Resolving "missing/" against the root endpoint gives a path the server has no data for,
        // so the server answers 404.
        var client = new Open311Client(new Uri(_server.Endpoint, "missing/"), null);

        var ex = Assert.Throws<HttpException>(() => client.QueryRequests());

        Assert.Equal(HttpStatusCode.NotFound, ex.StatusCode);
    }

    [Fact]
    public void AServiceDefinitionKeepsItsAttributes()
    {
        // The Web defaults make property matching case-insensitive. The value of "required" is
        // given as a JSON string here, not a boolean.
        var definition = JsonSerializer.Deserialize<Open311ServiceDefinition>(
            "{\"service_code\":\"001\",\"attributes\":[{\"code\":\"DEPTH\",\"datatype\":\"number\",\"required\":\"true\"}]}",
            new JsonSerializerOptions(JsonSerializerDefaults.Web));

        var attribute = Assert.Single(definition.Attributes);
        // The JSON "code" property surfaces as Id.
        Assert.Equal("DEPTH", attribute.Id);
        // GetDatatype turns the text "number" into the enum value.
        Assert.Equal(Open311AttributeDatatype.Number, attribute.GetDatatype());
    }
}
