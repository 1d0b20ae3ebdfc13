namespace MELVOLIN.Contracts;

/// <summary>
/// The definition of one field of a table.
/// </summary>
public interface IFieldDefinition
{
    string FieldName { get; }

    string OriginalName { get; }

    FieldType FieldType { get; }

    int FieldIndex { get; }

    string FieldFormat { get; }

    bool IsShapeField { get; }
}
