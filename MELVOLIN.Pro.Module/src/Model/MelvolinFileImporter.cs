using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.VisualBasic.FileIO;
using FieldType = MELVOLIN.Contracts.FieldType;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// Reads records of a delimited text file (fields may be enclosed in double quotes) into a
    /// table, a column per field.
    /// </summary>
    internal class MelvolinFileImporter
    {
        /// <summary>
        /// Reads at most maxRecordCount records, from the record numbered startRecordNumber on (the
        /// first record after the header line is 1). An editable definition gets fields named by the
        /// header (else Field1, Field2, ...) and typed by the values read: Integer or Double when
        /// every value is one, else String; a field already defined under that name is kept with
        /// its tag. A read-only definition's fields read the columns at their indices. A file that
        /// can't be read (not opened, an unclosed quote, a field name twice) gives null.
        /// </summary>
        internal MelvolinFileImportResult ImportFile(string fileName, MelvolinImportDefinition importDefinition,
            ulong startRecordNumber, ulong maxRecordCount)
        {
            try
            {
                return Import(fileName, importDefinition, startRecordNumber, maxRecordCount);
            }
            catch (Exception ex) when (ex is IOException || ex is MalformedLineException || ex is DataException)
            {
                return null;
            }
        }

        private MelvolinFileImportResult Import(string fileName, MelvolinImportDefinition importDefinition,
            ulong startRecordNumber, ulong maxRecordCount)
        {
            string[] header = null;
            var records = new List<string[]>();
            using (var parser = new TextFieldParser(fileName, Encoding.UTF8, true))
            {
                parser.SetDelimiters(importDefinition.Delimiter);
                parser.HasFieldsEnclosedInQuotes = true;
                if (importDefinition.HasHeader && !parser.EndOfData)
                {
                    header = parser.ReadFields();
                }

                for (ulong number = 1; !parser.EndOfData && (ulong)records.Count < maxRecordCount; number++)
                {
                    var fields = parser.ReadFields();
                    if (startRecordNumber <= number)
                    {
                        records.Add(fields);
                    }
                }
            }

            var fieldDefinitions = importDefinition.IsReadOnly
                ? importDefinition.FieldDefinitions
                : FindFieldDefinitions(importDefinition, header, records);

            var table = new DataTable();
            foreach (var fieldDefinition in fieldDefinitions)
            {
                table.Columns.Add(fieldDefinition.FieldName, GetColumnType(fieldDefinition.FieldType));
            }

            foreach (var record in records)
            {
                table.Rows.Add(fieldDefinitions.Select(f => Convert(
                    f.FieldIndex < record.Length ? record[f.FieldIndex] : null, f.FieldType)).ToArray());
            }

            return new MelvolinFileImportResult(table, fieldDefinitions);
        }

        private static IList<MelvolinFieldDefinition> FindFieldDefinitions(MelvolinImportDefinition importDefinition,
            string[] header, IList<string[]> records)
        {
            var fieldCount = Math.Max(header?.Length ?? 0, records.Select(r => r.Length).DefaultIfEmpty(0).Max());
            var fieldDefinitions = new List<MelvolinFieldDefinition>();
            for (var i = 0; i < fieldCount; i++)
            {
                var name = i < header?.Length && !string.IsNullOrWhiteSpace(header[i]) ? header[i].Trim() : $"Field{i + 1}";
                var fieldDefinition = importDefinition.FieldDefinitions.FirstOrDefault(f => f.FieldName == name)
                                      ?? new MelvolinFieldDefinition(i, name);
                var values = records.Select(r => i < r.Length ? r[i] : null).Where(v => !string.IsNullOrWhiteSpace(v)).ToList();
                fieldDefinition.FieldIndex = i;
                fieldDefinition.FieldType = !values.Any() ? FieldType.String
                    : values.All(v => null != Convert(v, FieldType.Integer)) ? FieldType.Integer
                    : values.All(v => null != Convert(v, FieldType.Double)) ? FieldType.Double
                    : FieldType.String;
                fieldDefinitions.Add(fieldDefinition);
            }

            return fieldDefinitions;
        }

        private static Type GetColumnType(FieldType fieldType)
        {
            switch (fieldType)
            {
                case FieldType.Integer:
                case FieldType.SmallInteger:
                    return typeof(long);
                case FieldType.Double:
                case FieldType.Single:
                    return typeof(double);
                case FieldType.Date:
                    return typeof(DateTime);
                default:
                    return typeof(string);
            }
        }

        /// <summary>
        /// Numbers and dates are read in the invariant culture; an empty text or one that does not
        /// read as the field's type gives null.
        /// </summary>
        private static object Convert(string text, FieldType fieldType)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            var culture = CultureInfo.InvariantCulture;
            switch (GetColumnType(fieldType).Name)
            {
                case nameof(Int64):
                    return long.TryParse(text, NumberStyles.Integer, culture, out var integer) ? integer : null;
                case nameof(Double):
                    return double.TryParse(text, NumberStyles.Float, culture, out var number) ? number : null;
                case nameof(DateTime):
                    return DateTime.TryParse(text, culture, DateTimeStyles.None, out var date) ? date : null;
                default:
                    return text;
            }
        }
    }
}
