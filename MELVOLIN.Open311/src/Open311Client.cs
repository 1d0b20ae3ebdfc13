using System;
using System.Collections.Generic;
using System.Net;
using RestSharp;
using MELVOLIN.Open311.Model;

namespace MELVOLIN.Open311
{
    /// <summary>
    /// An open311 client.
    /// </summary>
    public class Open311Client
    {
        /// <summary>
        /// One RestClient per instance, reused for every call against the same base address.
        /// </summary>
        private readonly RestClient _client;
        private readonly string _jurisdictionId;

        /// <summary>
        /// Initializes a new instance of the <see cref="Open311Client" /> class.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        public Open311Client(Uri endpoint, string jurisdictionId)
        {
            // Relative resources such as "services.json" are resolved against this endpoint, so
            // its path decides which directory they hit.
            this._client = new RestClient(endpoint);
            this._jurisdictionId = jurisdictionId;
        }

        /// <summary>
        /// Gets the <see cref="Open311ServiceRequestType"/>s of this server.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="HttpException"></exception>
        public IReadOnlyCollection<Open311ServiceRequestType> GetRequestTypes()
        {
            // The jurisdiction is always sent: the configured id when given, otherwise the
            // endpoint host name.
            var request = new RestRequest("services.json");

            if (!string.IsNullOrEmpty(this._jurisdictionId))
            {
                request.AddParameter("jurisdiction_id", this._jurisdictionId, true);
            }
            else
            {
                // With no id configured, the host of the base URL is used, e.g. an endpoint on
                // "api.city.example" sends jurisdiction_id=api.city.example.
                request.AddParameter("jurisdiction_id", this._client.Options.BaseUrl.Host, true);
            }

            RestResponse<List<Open311ServiceRequestType>> response = this._client.Execute<List<Open311ServiceRequestType>>(request);
            // Only 200 counts as success; any other status, including other 2xx codes, raises
            // HttpException.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response.Data;
            }
            // A transport failure with no response gives status code 0, which becomes
            // HttpException with StatusCode 0 and RestSharp's error message.
            throw new HttpException((int)response.StatusCode, response.ErrorMessage);
        }

        /// <summary>
        /// Queries the requests (closed and opened).
        /// </summary>
        /// <param name="serviceCode">The service code at <see cref="Open311ServiceRequestType.ServiceCode"/>.</param>
        /// <param name="status">The status.</param>
        /// <param name="page">The page number starting at 1.</param>
        /// <returns></returns>
        /// <exception cref="HttpException"></exception>
        public IReadOnlyCollection<Open311Request> QueryRequests(
            string serviceCode = null, string status = null, long page = -1)
        {
            // Delegates with no date bounds so both query paths build the same request.
            return this.QueryRequestsUsingDate(null, null, serviceCode, status, page);
        }

        /// <summary>
        /// Queries the requests (closed and opened).
        /// </summary>
        /// <param name="startDate">The start date (inclusive).</param>
        /// <param name="endDate">The end date (inclusive).</param>
        /// <param name="serviceCode">The service code.</param>
        /// <param name="status">The status.</param>
        /// <param name="page">The page number starting at 1.</param>
        /// <returns></returns>
        /// <exception cref="HttpException"></exception>
        public IReadOnlyCollection<Open311Request> QueryRequestsUsingDate(
            DateTime? startDate, DateTime? endDate, 
            string serviceCode = null, string status = null, long page = -1)
        {
            var request = new RestRequest("requests.json");
            // -1 is the "no page" sentinel; any other value, including 0 or negatives, is sent as
            // given.
            if (-1 != page)
            {
                request.AddParameter("page", page, true);
            }

            if (startDate.HasValue)
            {
                // The date is converted to UTC and written with milliseconds and a literal Z; an
                // Unspecified Kind is treated as local time by ToUniversalTime.
                var dateString = startDate.Value.ToUniversalTime().ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
                request.AddParameter("start_date", dateString, true);
            }

            if (endDate.HasValue)
            {
                var endValue = endDate.Value;
                // Only an exact midnight counts as "date only"; a value like 00:00:00.5 has
                // nonzero TotalSeconds and is left alone.
                if (endValue.TimeOfDay.TotalSeconds == 0)
                {
                    // A date without a time includes the whole day.
                    endValue = endValue.AddDays(1).AddSeconds(-1);
                }

                var dateString = endValue.ToUniversalTime().ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
                request.AddParameter("end_date", dateString, true);
            }

            // Empty or null filters are left out so the server applies no restriction on that
            // field.
            if (!string.IsNullOrEmpty(serviceCode))
            {
                request.AddParameter("service_code", serviceCode, true);
            }

            if (!string.IsNullOrEmpty(status))
            {
                request.AddParameter("status", status, true);
            }

            RestResponse<List<Open311Request>> response = this._client.Execute<List<Open311Request>>(request);
            // Only 200 returns data; a 200 whose body cannot be read as a list can still return
            // null Data.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response.Data;
            }
            throw new HttpException((int)response.StatusCode, response.ErrorMessage);
        }
    }
}
