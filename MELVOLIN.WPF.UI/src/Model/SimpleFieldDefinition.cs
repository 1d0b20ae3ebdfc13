/*
 * Settable description of one field: its name, original name, type, index, format, and whether it
 * is the shape field.
 */
using MELVOLIN.Contracts;

namespace MELVOLIN.WPF.UI.Model;

internal class SimpleFieldDefinition : IFieldDefinition
{
     public string FieldName { get; set; }

     public string OriginalName { get; set; }

     public FieldType FieldType { get; set; }

     public int FieldIndex { get; set; }
    
     public string FieldFormat { get; set; }

      public bool IsShapeField { get; set; }
}
