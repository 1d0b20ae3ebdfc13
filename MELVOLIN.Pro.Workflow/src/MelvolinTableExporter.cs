/*
 * Copies a sequence of MELVOLIN records into a new table or point feature class in a file
 * geodatabase and reports where the data went. ExportToGeodatabase opens the geodatabase through
 * MelvolinWorkspace and gets an unused table name from it. It then creates the dataset from the
 * source table's field definitions, fills one reused row buffer per record and inserts it. A text
 * field whose record holds a date goes through ConvertToString with the field's format. On any
 * exception, MelvolinFinalizer.CollectAndFinalize is called unless it reports it has already
 * finalized, and then the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using NLog;
using MELVOLIN.Contracts;
using Resources = MELVOLIN.Pro.Workflow.Resources;

namespace MELVOLIN.Pro.Workflow
{
    public class MelvolinTableExporter
    {
        private readonly Logger _logger;

        public MelvolinTableExporter()
        {
            _logger = LogManager.GetCurrentClassLogger();
        }

        /// <summary>
        /// Returns null when a cancel is seen, and otherwise a result whose path is geodatabasePath
        /// combined with the validated table name. IsLayer is true only for point geometry. records
        /// is enumerated once, inside the insert loop, and progressable is read only at every
        /// 10000th inserted row.
        /// </summary>
        public MelvolinTableExportResult ExportToGeodatabase(IMelvolinTable table, 
            IEnumerable<IMelvolinRecord> records, 
            string geodatabasePath, 
            IProgressable progressable)
        {
            // Each Debug call sits behind IsDebugEnabled, so the message and any interpolated
            // string are built only when debug logging is on.
            if (_logger.IsDebugEnabled)
            {
                _logger.Debug("Exporting MELVOLIN view to {0}", geodatabasePath);
            }

            string connectionPath;
            string tableName = table.SourceName;
            var geomDef = table.GeometryDefinition;
            bool isLayer = false;

            var finalizer = new MelvolinFinalizer();
            using (var workspace = new MelvolinWorkspace(geodatabasePath))
            {
                // set the destination table name
                workspace.ValidateTableName(tableName, out tableName);
                if (_logger.IsDebugEnabled)
                {
                    _logger.Debug($"Export table name was validated to {tableName}");
                }

                // tableName now holds the name that ValidateTableName actually chose. For example,
                // a source named "9 sales" becomes "t_9_sales_2" when "t_9_sales" already exists,
                // so this path points at the dataset created below.
                connectionPath = Path.Combine(geodatabasePath, tableName);
                if (_logger.IsDebugEnabled)
                {
                    _logger.Debug($"Connection path is {connectionPath}");
                }

                // The same list decides which columns CreateAdditionalFields creates and which
                // values the row loop writes. Values are set by FieldName, so the columns keep
                // exactly these names.
                var validatedFieldDefinitions = table.Fields;

                try
                {
                    // create a new table or featureclass
                    ITable newTable;
                    // Only point geometry produces a feature class. A polyline or polygon
                    // definition falls through to a plain table without a shape column, which
                    // matches the point-only geometry write in the row loop.
                    if (geomDef != null && geomDef.GeometryType == GeometryType.Point)
                    {
                        if (_logger.IsDebugEnabled)
                        {
                            _logger.Debug($"Creating a new feature class named {tableName}");
                        }

                        newTable = workspace.CreateFeatureClass(tableName, validatedFieldDefinitions, geomDef);
                        // IsLayer in the result comes only from this branch.
                        isLayer = true;

                        if (_logger.IsDebugEnabled)
                        {_logger.Debug($"Feature class {tableName} was created.");
                        }
                    }
                    else
                    {
                        if (_logger.IsDebugEnabled)
                        {
                            _logger.Debug($"Creating a new table named {tableName}");
                        }

                        newTable = workspace.CreateTable(tableName, validatedFieldDefinitions);

                        if (_logger.IsDebugEnabled)
                        {
                            _logger.Debug($"Table {tableName} was created.");
                        }
                    }

                    // newTable is disposed on every way out of the loop: normal completion, the
                    // early return on cancel, or an exception.
                    using (newTable)
                    {
                        int numRecords = 0;

                        try
                        {
                            // load data into table
                            using (var rowBuffer = newTable.CreateRowBuffer())
                            {
                                // One row buffer serves every record. This works only because each
                                // pass sets every non-shape, non-RelativeRow field, either to a
                                // value or to DBNull, and for points it also sets the geometry. No
                                // value from the previous record therefore reaches the next
                                // insert.
                                foreach (var record in records)
                                {
                                    // loop through all the fields to set the virtual table values
                                    foreach (var field in validatedFieldDefinitions)
                                    {
                                        // The shape is written after this field loop, from
                                        // GetPoint rather than from GetValue.
                                        if (field.IsShapeField)
                                        {
                                            continue;
                                        }

                                        // Inside this switch, continue moves on to the next field
                                        // of the foreach instead of leaving the switch. The Text
                                        // case always ends with one, so the generic write below
                                        // handles only the other field types.
                                        switch (field.FieldType)
                                        {
                                            // CreateAdditionalFields creates no column for
                                            // RelativeRow fields, so there is nothing to set here.
                                            case FieldType.RelativeRow:
                                                continue;

                                            case FieldType.Text:
                                                {
                                                    // A text field has three outcomes. A string is
                                                    // written as it is. A DateTime is formatted with the
                                                    // field's FieldFormat, or stored as DBNull when the
                                                    // field has no format. Null and every other value
                                                    // type also become DBNull.
                                                    var data = record.GetValue(field.FieldName);
                                                    if (data != null)
                                                    {
                                                        // anything that is originally a string from
                                                        // the database in the new database just write it out to db

                                                        // NOTE: In MELVOLIN.NET Core we don't do this.  Everything has to
                                                        // be stored as string.  Maybe we should revisit this in the future?

                                                        var strData = record.GetValue(field.FieldName) as string;
                                                        if (strData != null)
                                                        {
                                                            if (_logger.IsDebugEnabled)
                                                            {
                                                                _logger.Debug("{0}={1}, fieldtype:{2}, valuetype:{3}", field.FieldName, strData, field.FieldType, typeof(string));
                                                            }
                                                            rowBuffer.Set(field.FieldName, strData);
                                                        }
                                                        else
                                                        {
                                                            // The actual data type is DateTime
                                                            var dateTimeData = data as DateTime?;
                                                            // The as cast to DateTime? gives a value only for a
                                                            // boxed DateTime. Numbers or other objects stored in
                                                            // a text field therefore end in the else branch
                                                            // below as DBNull.
                                                            if (dateTimeData != null)
                                                            {
                                                                if (!string.IsNullOrEmpty(field.FieldFormat))
                                                                {
                                                                    // For example, FieldFormat "m" gives "3" for any
                                                                    // date in the third month, and "tt.mm.jjjj" is first
                                                                    // rewritten to the .NET pattern "dd.MM.yyyy".
                                                                    strData = ConvertToString(dateTimeData.Value, field.FieldFormat);
                                                                    if (_logger.IsDebugEnabled)
                                                                    {
                                                                        _logger.Debug("{0}={1}, fieldtype:{2}, valuetype:{3}", field.FieldName, strData, field.FieldType, typeof(string));
                                                                    }
                                                                    rowBuffer.Set(field.FieldName, strData);
                                                                }
                                                                else
                                                                {
                                                                    if (_logger.IsDebugEnabled)
                                                                    {
                                                                        _logger.Debug("{0}={1}, fieldtype:{2}, valuetype:{3}", field.FieldName, DBNull.Value, field.FieldType, typeof(DBNull));
                                                                    }
                                                                    rowBuffer.Set(field.FieldName, DBNull.Value);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (_logger.IsDebugEnabled)
                                                                {
                                                                    _logger.Debug("{0}={1}, fieldtype:{2}, valuetype:{3}", field.FieldName, DBNull.Value, field.FieldType, typeof(DBNull));
                                                                }
                                                                rowBuffer.Set(field.FieldName, DBNull.Value);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (_logger.IsDebugEnabled)
                                                        {
                                                            _logger.Debug("{0}={1}, fieldtype:{2}, valuetype:{3}", field.FieldName, DBNull.Value, field.FieldType, typeof(DBNull));
                                                        }
                                                        rowBuffer.Set(field.FieldName, DBNull.Value);
                                                    }
                                                    continue;
                                                }
                                        }

                                        // Non-text fields receive the record's object unchanged,
                                        // so it has to suit the column type that
                                        // CreateAdditionalFields gave the field. Null is stored as
                                        // DBNull.
                                        var value = record.GetValue(field.FieldName);
                                        if (value != null)
                                        {
                                            if (_logger.IsDebugEnabled)
                                            {
                                                var typeName = value?.GetType().ToString() ?? "null";
                                                _logger.Debug("{0}={1}, fieldtype:{2}, valuetype:{3}", field.FieldName, value, field.FieldType, typeName);
                                            }
                                            rowBuffer.Set(field.FieldName, value);
                                        }
                                        else
                                        {
                                            if (_logger.IsDebugEnabled)
                                            {
                                                _logger.Debug("{0}={1}, fieldtype:{2}, valuetype:{3}", field.FieldName, DBNull.Value, field.FieldType, typeof(DBNull));
                                            }
                                            rowBuffer.Set(field.FieldName, DBNull.Value);
                                        }
                                    }

                                    // The point is read again for every record. A NaN in either
                                    // coordinate marks a missing location, and that row gets a
                                    // null geometry instead of a point at NaN.
                                    if (geomDef != null && geomDef.GeometryType == GeometryType.Point)
                                    {
                                        double x = 0, y = 0;
                                        record.GetPoint(out x, out y);
                                        if (!double.IsNaN(x) && !double.IsNaN(y))
                                        {
                                            if (_logger.IsDebugEnabled)
                                            {
                                                string value = $"POINT({x}, {y})";
                                                _logger.Debug("{0}={1}, fieldtype:{2}, valuetype:{3}", "SHAPE", value, "GEOMETRY", "POINT");
                                            }
                                            rowBuffer.SetPoint(x, y);
                                        }
                                        else
                                        {
                                            if (_logger.IsDebugEnabled)
                                            {
                                                _logger.Debug("{0}={1}, fieldtype:{2}, valuetype:{3}", "SHAPE", "EMPTY-POINT", "GEOMETRY", "POINT");
                                            }
                                            rowBuffer.SetNullGeometry();
                                        }
                                    }

                                    // InsertRow stores the buffer's current values as a new row,
                                    // and numRecords counts only rows that were inserted.
                                    newTable.InsertRow();
                                    numRecords++;

                                    // Cancel checks and progress messages happen only at multiples
                                    // of 10000. With 25000 records they run at 10000 and 20000,
                                    // and a cancel first seen at 20000 returns null with 20000
                                    // rows already in the new dataset.
                                    if (numRecords%10000 == 0)
                                    {
                                        if (progressable.IsCancelRequested)
                                        {
                                            // Returning from inside the using blocks still
                                            // disposes the row buffer, the new table and the
                                            // workspace.
                                            return null;
                                        }

                                        progressable.UpdateMessage(String.Format(Resources.WorkflowResources.InsertRecordProgressDataMessage, numRecords));

                                        if (_logger.IsDebugEnabled)
                                        {
                                            _logger.Debug($"{numRecords} records exported.");
                                        }
                                    }
                                }
                            }
                        }
                        catch (Esri.FileGDB.FileGDBException)
                        {
                            // These inner handlers run after the row buffer's using block has
                            // ended but while newTable is still open. The rethrown exception then
                            // passes through the outer handlers as well, which is why every
                            // handler asks HasFinalized before calling CollectAndFinalize.
                            if (!finalizer.HasFinalized)
                            {
                                finalizer.CollectAndFinalize();
                            }
                            throw;
                        }
                        catch (Exception)
                        {
                            if (!finalizer.HasFinalized)
                            {
                                finalizer.CollectAndFinalize();
                            }
                            throw;
                        }
                    }
                }
                catch (Esri.FileGDB.FileGDBException)
                {
                    // The outer handlers also catch failures from creating the dataset, before any
                    // table is open. They handle them the same way and rethrow the exception
                    // unchanged.
                    if (!finalizer.HasFinalized)
                    {
                        finalizer.CollectAndFinalize();
                    }
                    throw;
                }
                catch (Exception)
                {
                    if (!finalizer.HasFinalized)
                    {
                        finalizer.CollectAndFinalize();
                    }
                    throw;
                }
            }
          

            // This is reached only after every record was inserted, and ShouldBeRegistered keeps
            // its default of false.
            return new MelvolinTableExportResult
            {
                ConnectionPath = connectionPath,
                IsLayer = isLayer
            };
        }

        /// <summary>
        /// Converts a date time with the specified data format to string. Follows the formatting rules from C++/MELVOLIN.NET.
        /// </summary>
        /// <param name="dateTime">The <see cref="DateTime"/> to convert from.</param>
        /// <param name="format">The data format to use, taken from the field formats defined by SDE writer.</param>
        public static string ConvertToString(DateTime dateTime, string format)
        {
            try
            {
                // the published melvolin app can have formats like m-j
                // in .NET we need these formats respectively: MM-yy
                switch (format)
                {
                    // One-letter formats are handled here because .NET reads a single-character
                    // format as a standard pattern: "d" is the short date, "t" the short time, "m"
                    // the month and day, and "j" is invalid. These branches return unpadded
                    // numbers instead, so day 5 gives "5" and not "05", and "t" is another name
                    // for the day.
                    case "d":
                    case "t":
                        return $"{dateTime.Day}";
                    case "m":
                        return $"{dateTime.Month}";
                    case "j":
                        return $"{dateTime.Year}";
                    default:
                        // replace with value to support more than two chars
                        string validFormat = format;
                        // The replacements run in this order, so an "m" written as "t" or "j"
                        // cannot be mapped twice. For example "m-j" becomes "M-y". A format that
                        // already writes the month as "M", such as the tab's date and time
                        // pattern, is a .NET one and keeps its "mm" minutes.
                        if (!format.Contains('M'))
                        {
                            validFormat = validFormat.Replace("t", "d");
                            validFormat = validFormat.Replace("j", "y");
                            validFormat = validFormat.Replace("m", "M");
                        }
                        // The pattern is applied with CurrentUICulture, so names and separators
                        // follow the user's interface language. For example, "dd.MMM" prints that
                        // language's month abbreviation.
                        return dateTime.ToString(validFormat, CultureInfo.CurrentUICulture);
                }
            }
            catch (Exception)
            {
                // Any failure falls back to the short date. Examples are a FormatException from a
                // pattern .NET rejects, or a null format that reaches the default branch and
                // throws on Contains.
                return dateTime.ToShortDateString();
            }
        }
    }
}
