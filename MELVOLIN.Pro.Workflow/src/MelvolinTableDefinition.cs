using MELVOLIN.Contracts;

namespace MELVOLIN.Pro.Workflow
{
    /// <summary>
    /// Holds only a table's short name, without the dataset path.
    /// </summary>
    public class MelvolinTableDefinition : ITableDefinition
    {
		// The name of the table.
        private readonly string _tableName;

		// Construct a definition.
        public MelvolinTableDefinition(string tableName)
        {
            _tableName = tableName;
        }

		// The name of the table.
        public string TableName => _tableName;
    }
}
