/*
 * Keeps one process-wide text-import definition and copies it between tables. The static
 * constructor sets comma-delimited defaults; UpdateImportFileDefinition copies a table's import
 * settings into it, and UpdateTableOptions writes them into another table, so options read from
 * one table carry over to the next. DefaultImportFileDefinition returns the same shared instance
 * each time, so a change made through it is seen by every later caller.
 */
using AxTable;

namespace MELVOLIN.WPF.UI.Model;

internal static class ImportDefinitionEnvironment
{
    private static readonly SimpleImportFileDefinition ImportFileDefinition;

    static ImportDefinitionEnvironment()
    {
        ImportFileDefinition = new();
        ImportFileDefinition.ImportAttributeLine = 1;
        ImportFileDefinition.ImportCodePage = CodePage.LATIN_1252;
        ImportFileDefinition.ImportEncoding = Encoding.edcnANSI;
        ImportFileDefinition.ImportDataLine = 2;
        ImportFileDefinition.ImportDelimiter = ",";
        ImportFileDefinition.ImportHasAttributeNames = true;
        ImportFileDefinition.ImportMaxRecords = -1;
        ImportFileDefinition.ImportQuote = "\"";
        ImportFileDefinition.ImportTransposed = true;
    }

    internal static SimpleImportFileDefinition DefaultImportFileDefinition
    {
        get { return ImportFileDefinition; }
    }

    internal static void UpdateImportFileDefinition(ITable table)
    {
        // def is the shared instance itself, so these assignments replace the defaults for all
        // later callers.
        SimpleImportFileDefinition def = DefaultImportFileDefinition;
        def.ImportHasAttributeNames = table.ImportHasAttributeNames;
        def.ImportAttributeLine = table.ImportAttributeLine;
        def.ImportCodePage = table.ImportCodePage;
        def.ImportDataLine = table.ImportDataLine;
        def.ImportEncoding = table.ImportEncoding;
        def.ImportDelimiter = table.ImportDelimiter;
        def.ImportMaxRecords = table.ImportMaxRecords;
        def.ImportQuote = table.ImportQuote;
        def.ImportTransposed = table.ImportTransposed;
    }

    internal static void UpdateTableOptions(ITable table)
    {
        SimpleImportFileDefinition importDefinition = DefaultImportFileDefinition;

        table.ImportHasAttributeNames = importDefinition.ImportHasAttributeNames;
        // The attribute line is written only when the definition has attribute names; otherwise
        // the table keeps its own attribute line.
        if (importDefinition.ImportHasAttributeNames)
        {
            table.ImportAttributeLine = importDefinition.ImportAttributeLine;
        }

        table.ImportCodePage = importDefinition.ImportCodePage;
        table.ImportEncoding = importDefinition.ImportEncoding;
        table.ImportDataLine = importDefinition.ImportDataLine;
        table.ImportDelimiter = importDefinition.ImportDelimiter;
        table.ImportMaxRecords = importDefinition.ImportMaxRecords;
        table.ImportQuote = importDefinition.ImportQuote;
        table.ImportTransposed = importDefinition.ImportTransposed;
    }
}
