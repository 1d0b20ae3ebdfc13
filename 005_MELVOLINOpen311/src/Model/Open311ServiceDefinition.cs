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
        /// Excluded from JSON, so this list is never filled by deserialization and stays null
        /// unless code sets it.
        /// </summary>
        [JsonIgnore]
        public IList<Open311Attribute> Attributes { get; set; }
    }
}
