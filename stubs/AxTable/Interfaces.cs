// Stand-in for the table control's interop: the interfaces and enums that the table view and the
// add-in call.
using System;
using System.Collections.Generic;

namespace AxTable
{
    public enum CodePage
    {
        LATIN_1252 = 1252
    }

    /// <summary>The text encoding of an imported file; ANSI reads it with the import code page.</summary>
    public enum Encoding
    {
        edcnANSI
    }

    public interface ITable
    {
        bool ImportHasAttributeNames { get; set; }
        int ImportAttributeLine { get; set; }
        CodePage ImportCodePage { get; set; }
        int ImportDataLine { get; set; }
        Encoding ImportEncoding { get; set; }
        string ImportDelimiter { get; set; }
        int ImportMaxRecords { get; set; }
        string ImportQuote { get; set; }
        bool ImportTransposed { get; set; }

        /// <summary>The root group; new attributes are added here.</summary>
        IAttributeGroup Attributes { get; }

        int RecordCount { get; }

        int QualifiedRecordCount { get; }

        IAttributeIterator GetAllLeafAttributes();

        IRecordIterator GetAllRecords();

        IRecordIterator GetQualifiedRecords();

        /// <summary>Adds an empty record; it is qualified.</summary>
        IRecord CreateRecord();

        void DeleteRecord(IRecord record);

        /// <summary>Qualifies exactly the given records.</summary>
        void Qualify(ICollection<IRecord> records);

        void QualifyAll();

        /// <summary>Raised whenever the qualified records are set.</summary>
        event EventHandler QualificationChanged;

        /// <summary>Reads a delimited text file with the Import* options; a file that cannot be read
        /// raises a COMException.</summary>
        void LoadFile(string fileName, bool append);

        void SetLanguage(int languageId, string path, bool refresh);
    }

    public interface IAttributeBase
    {
        string Name { get; }
    }

    public interface IAttribute : IAttributeBase
    {
        string Uuid { get; }

        /// <summary>"DOUBLE" or "INTEGER" for a number format ("####.####", "####"), else "STRING".</summary>
        string DataType { get; }

        /// <summary>Setting a number format converts the attribute's text values to numbers.</summary>
        string Format { get; set; }

        bool AllowEdit { get; set; }
        bool AllowDelete { get; set; }
        bool AllowMove { get; set; }
        bool AllowRedefine { get; set; }
        bool AllowRename { get; set; }
    }

    public interface IAttributeGroup : IAttributeBase
    {
        IReadOnlyList<IAttributeBase> Attributes { get; }

        IAttributeBase AddAttribute(string name, string format);
    }

    public interface IRecord
    {
        object this[IAttribute attribute] { get; set; }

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
