using System;
using System.Text.Json.Serialization;

namespace MELVOLIN.Open311.Model
{
    /// <summary>
    /// An open311 Attribute.
    /// </summary>
    public class Open311Attribute
    {
        /// <summary>
        /// Gets or sets whether this attribute is a variable or not.
        /// </summary>
        /// <value>
        /// Whether this attribute is a variable or not.
        /// </value>
        [JsonPropertyName("variable")]
        public string IsVariable { get; set; }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        [JsonPropertyName("code")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the datatype.
        /// </summary>
        /// <value>
        /// The datatype.
        /// </value>
        [JsonPropertyName("datatype")]
        public string DatatypeAsString { get; set; }

        /// <summary>
        /// Gets the datatype that corresponds to <see cref="DatatypeAsString"/>.
        /// </summary>
        /// <returns></returns>
        public Open311AttributeDatatype GetDatatype()
        {
            // A missing datatype maps to Unknown instead of throwing, so a partial definition
            // still deserializes and can be inspected.
            if (this.DatatypeAsString == null)
            {
                return Open311AttributeDatatype.Unknown;
            }

            // Matching ignores case, so "SingleValueList" and "singlevaluelist" both map to
            // SingleValueList; spacing or spelling variants do not.
            switch (this.DatatypeAsString.ToLowerInvariant())
            {
                case "string":
                    return Open311AttributeDatatype.String;
                case "number":
                    return Open311AttributeDatatype.Number;
                case "datetime":
                    return Open311AttributeDatatype.Datetime;
                case "text":
                    return Open311AttributeDatatype.Text;
                case "singlevaluelist":
                    return Open311AttributeDatatype.SingleValueList;
                case "multivaluelist":
                    return Open311AttributeDatatype.MultiValueList;
            }

            // Any unrecognised datatype name falls through to Unknown, so new server types never
            // cause an exception here.
            return Open311AttributeDatatype.Unknown;
        }

        /// <summary>
        /// Gets or sets descriptive text of the datatype of the attribute.
        /// </summary>
        [JsonPropertyName("datatype_description")]
        public string DatatypeDescription { get; set; }

        /// <summary>
        /// Gets or sets if this attribute is required.
        /// </summary>
        /// <value>
        /// If this attribute is required.
        /// </value>
        [JsonPropertyName("required")]
        public string IsRequiredStr { get; set; }

        /// <summary>
        /// Gets if this attribute is required.
        /// </summary>
        /// <value>
        /// If this attribute is required.
        /// </value>
        [JsonIgnore]
        public bool IsRequired
        {
            get
            {
                // Convert.ToBoolean accepts only "true" or "false" in any case, and null gives
                // false; any other text, such as "1" or "yes", throws FormatException.
                return Convert.ToBoolean(this.IsRequiredStr);
            }
        }
    }

    /// <summary>
    /// The Open311 possible attribute datatypes.
    /// </summary>
    public enum Open311AttributeDatatype
    {
        /// <summary>
        /// Unknown is zero so a default value of this enum means the datatype was not recognised.
        /// </summary>
        Unknown = 0,
        String,
        Number,
        Datetime,
        Text,
        SingleValueList,
        MultiValueList
    }
}
