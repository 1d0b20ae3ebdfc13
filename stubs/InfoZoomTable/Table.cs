// Stand-in for the table engine's COM type library: the interfaces of the table that
// Interop.Table2COM's manager creates (CreateNew) and that a file-based record reader walks.
// Only interfaces; their objects come from the engine.
namespace InfoZoomTable
{
    public interface ITable
    {
        /// <summary>Loads a delimited text file into the table, or appends it.</summary>
        void LoadFile(string fileName, bool useImportOptions, bool append, bool showImportDialog, bool showErrors);

        IAttributeIterator GetAllLeafAttributes();

        IRecordIterator GetAllRecords();

        void SetLanguage(int languageId, string path, bool refresh);
    }

    public interface IAttributeBase
    {
        string Name { get; }
    }

    public interface IAttribute : IAttributeBase
    {
    }

    public interface IRecord
    {
        object get_Value(IAttribute attribute);
    }

    /// <summary>Start returns false when there is nothing to walk; MoveNext gives null past the end.</summary>
    public interface IAttributeIterator
    {
        bool Start();

        int Count { get; }

        IAttributeBase MoveNext();
    }

    public interface IRecordIterator
    {
        bool Start();

        int Count { get; }

        IRecord MoveNext();
    }
}
