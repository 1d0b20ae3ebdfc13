using System.Collections.Generic;
using System.Data;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// The records read from a file, a column per field, with the fields they were read by.
    /// </summary>
    internal class MelvolinFileImportResult
    {
        internal MelvolinFileImportResult(DataTable table, IList<MelvolinFieldDefinition> fieldDefinitions)
        {
            Table = table;
            FieldDefinitions = fieldDefinitions;
        }

        public DataTable Table { get; }

        public IList<MelvolinFieldDefinition> FieldDefinitions { get; }
    }
}
