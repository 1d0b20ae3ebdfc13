using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MELVOLIN.Open311.Model
{
    /// <summary>
    /// The definition of an Open311 service request.
    /// </summary>
    public class Open311ServiceDefinition
    {
        /// <summary>
        /// Gets or sets the service request code.
        /// </summary>
        /// <value>
        /// The service code.
        /// </value>
        [JsonPropertyName("service_code")]
        public string ServiceCode { get; set; }

        /// <summary>
        /// Gets or sets the attributes of the service request.
        /// </summary>
        [JsonPropertyName("attributes")]
        public IList<Open311Attribute> Attributes { get; set; }
    }
}
