/*
 * Holds one column's description as plain properties with internal setters, filled in by
 * Open311Row.GetSchema.
 */
using MELVOLIN.Contracts;

namespace MELVOLIN.Datasources;

internal class SimpleFielddefinition: IFieldDefinition
{
    public string FieldName { get; internal set; }
    public string OriginalName { get; internal set; }
    public FieldType FieldType { get; internal set; }
    public int FieldIndex { get; internal set; }
    public string FieldFormat { get; internal set; }
    public bool IsShapeField { get; internal set; }
}
