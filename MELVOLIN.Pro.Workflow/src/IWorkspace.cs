using System;
using System.Collections.Generic;
using MELVOLIN.Contracts;

namespace MELVOLIN.Pro.Workflow
{
    /// <summary>
    /// A geodatabase that lists its tables, creates new ones and cleans up names for them.
    /// </summary>
    public interface IWorkspace : IDisposable
    {
        IReadOnlyList<ITableDefinition> GetTableDefinitions();

        ITable CreateTable(string tableName, IList<IFieldDefinition> fieldDefinitions);

        bool ValidateTableName(string tableName, out string validatedTableName);

        bool ValidateFieldName(string fieldName, out string validatedFieldName);
    }
}
