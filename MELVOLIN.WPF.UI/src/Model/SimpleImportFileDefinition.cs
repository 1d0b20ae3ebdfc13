/*
 * Text-import options: header and data lines, code page, encoding, delimiter, quote, record limit
 * and transposition; ImportDefinitionEnvironment copies them to and from a table's import
 * settings.
 */
using AxTable;

namespace MELVOLIN.WPF.UI.Model;

internal class SimpleImportFileDefinition
{
    internal int ImportAttributeLine { get; set; }

    internal CodePage ImportCodePage { get; set; }

    internal int ImportDataLine { get; set; }

    internal string ImportDelimiter { get; set; }

    internal Encoding ImportEncoding { get; set; }

    internal bool ImportHasAttributeNames { get; set; }

    internal int ImportMaxRecords { get; set; }

    internal string ImportQuote { get; set; }

    internal bool ImportTransposed { get; set; }
}
