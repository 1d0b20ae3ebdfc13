using MELVOLIN.Contracts;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// A field of a dataset or an imported file. A calculated field holds values the table makes
    /// (a running row id) rather than values read from the source.
    /// </summary>
    internal class MelvolinFieldDefinition : IFieldDefinition
    {
        internal MelvolinFieldDefinition(int fieldIndex, string fieldName, bool calculatedField = false,
            bool isObjectIdField = false)
        {
            FieldIndex = fieldIndex;
            FieldName = fieldName;
            OriginalName = fieldName;
            CalculatedField = calculatedField;
            IsObjectIdField = isObjectIdField;
        }

        public string FieldName { get; }

        public string OriginalName { get; set; }

        public FieldType FieldType { get; set; }

        public int FieldIndex { get; set; }

        public string FieldFormat { get; set; }

        /// <summary>
        /// The latitude and longitude fields hold the point.
        /// </summary>
        public bool IsShapeField => FieldTag.None != FieldTag;

        internal bool CalculatedField { get; }

        internal bool IsObjectIdField { get; }

        internal FieldTag FieldTag { get; set; }
    }
}
