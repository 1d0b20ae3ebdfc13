using System;
using System.Text.Json.Serialization;

namespace MELVOLIN.Open311.Model
{
    /// <summary>
    /// An Open311 service request.
    /// </summary>
    public class Open311Request
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        [JsonPropertyName("service_request_id")]
        public string ServiceRequestId { get; set; }

        /// <summary>
        /// Gets or sets the status of the request.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        [JsonPropertyName("status")]
        public string Status { get; set; }

        /// <summary>
        /// Gets the status, based on <see cref="Status"/>.
        /// </summary>
        /// <returns></returns>
        public Open311Status GetStatus()
        {
            // A missing status maps to Unknown rather than throwing, so records without a status
            // still read cleanly.
            if (this.Status == null)
            {
                return Open311Status.Unknown;
            }

            // Matching ignores case, so "OPEN" and "Open" both give Open; any other value,
            // including an empty string, gives Unknown.
            switch (this.Status.ToLowerInvariant())
            {
                case "open":
                    return Open311Status.Open;

                case "closed":
                    return Open311Status.Closed;

                default:
                    return Open311Status.Unknown;
            }
        }

        /// <summary>
        /// Gets or sets the status notes.
        /// </summary>
        /// <value>
        /// The status notes.
        /// </value>
        [JsonPropertyName("status_notes")]
        public string StatusNotes { get; set; }

        /// <summary>
        /// Gets or sets the name of the service.
        /// </summary>
        /// <value>
        /// The name of the service.
        /// </value>
        [JsonPropertyName("service_name")]
        public string ServiceName { get; set; }

        /// <summary>
        /// Gets or sets the service request code.
        /// </summary>
        /// <value>
        /// The service code.
        /// </value>
        [JsonPropertyName("service_code")]
        public string ServiceCode { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        [JsonPropertyName("description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the agency responsible.
        /// </summary>
        /// <value>
        /// The agency responsible.
        /// </value>
        [JsonPropertyName("agency_responsible")]
        public string AgencyResponsible { get; set; }

        /// <summary>
        /// Gets or sets the service notice.
        /// </summary>
        /// <value>
        /// The service notice.
        /// </value>
        [JsonPropertyName("service_notice")]
        public string ServiceNotice { get; set; }

        /// <summary>
        /// Gets or sets when the request was requested.
        /// </summary>
        /// <value>
        /// When the request was requested.
        /// </value>
        [JsonPropertyName("requested_datetime")]
        public DateTime? RequestedDateTime { get; set; }

        /// <summary>
        /// Gets or sets when the request was updated.
        /// </summary>
        /// <value>
        /// When the request was updated.
        /// </value>
        [JsonPropertyName("updated_datetime")]
        public DateTime? UpdatedDateTime { get; set; }

        /// <summary>
        /// Gets or sets when the request expected to be met.
        /// </summary>
        /// <value>
        /// When the request expected to be met.
        /// </value>
        [JsonPropertyName("expected_datetime")]
        public DateTime? ExpectedDateTime { get; set; }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>
        /// The address.
        /// </value>
        [JsonPropertyName("address")]
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the address id.
        /// </summary>
        /// <value>
        /// The address id.
        /// </value>
        [JsonPropertyName("address_id")]
        public string AddressId { get; set; }

        /// <summary>
        /// Gets or sets the zip code.
        /// </summary>
        /// <value>
        /// The zip code.
        /// </value>
        [JsonPropertyName("zipcode")]
        public string ZipCode { get; set; }

        /// <summary>
        /// Gets or sets the latitude N/S WGS84 coordinate.
        /// </summary>
        /// <value>
        /// The latitude.
        /// </value>
        [JsonPropertyName("lat")]
        public double Latitude { get; set; }

        /// <summary>
        /// Gets or sets the W/E WGS84 coordinate.
        /// </summary>
        /// <value>
        /// The longitude.
        /// </value>
        [JsonPropertyName("long")]
        public double Longitude { get; set; }

        /// <summary>
        /// Gets or sets the URL that represents a media file, image, or photo related to the request.
        /// </summary>
        /// <value>
        /// The URL.
        /// </value>
        [JsonPropertyName("media_url")]
        public string MediaUrl { get; set; }

        /// <summary>
        /// Uses the description as display text and falls back to the type name when it is null; an
        /// empty description is returned as is.
        /// </summary>
        public override string ToString()
        {
            return Description ?? base.ToString();
        }
    }
}
