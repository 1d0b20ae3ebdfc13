using System.Text.Json.Serialization;

namespace MELVOLIN.Open311.Model
{
    /// <summary>
    /// A service request type of an Open311 server, as its service list gives it.
    /// </summary>
    public class Open311ServiceRequestType
    {
        /// <summary>
        /// Gets or sets the service code.
        /// </summary>
        [JsonPropertyName("service_code")]
        public string ServiceCode { get; set; }

        /// <summary>
        /// Gets or sets the name of the service.
        /// </summary>
        [JsonPropertyName("service_name")]
        public string ServiceName { get; set; }
    }
}
