/*
 * Collects a dataset's schema fields in insertion order, and keeps the last added field whose
 * description is a ShapeDescription as ShapeField. FieldDescriptions builds a new list on every
 * read that holds only the plain non-geometry descriptions. FindField searches every field, the
 * shape included, by name without regard to case.
 */
using System;
using System.Collections.Generic;
using ArcGIS.Core.Data.DDL;

namespace MELVOLIN.Pro.Workflow.Data
{
    public class Fields
    {
        private readonly List<Field> _fields = new List<Field>();

        public Field ShapeField { get; private set; }

        /// <summary>
        /// This needs a shape field to have been added first; until then ShapeField is null and
        /// reading this property throws.
        /// </summary>
        public ShapeDescription ShapeDescription => ShapeField.Description as ShapeDescription;

        /// <summary>
        /// Convenience method for field descriptions. This collection will not contain a shape field.
        /// </summary>
        public List<FieldDescription> FieldDescriptions
        {
            get
            {
                var fieldDescriptions = new List<FieldDescription>();
                foreach (var field in _fields)
                {
                    if (field.Description is FieldDescription && ((FieldDescription) field.Description).FieldType != ArcGIS.Core.Data.FieldType.Geometry)
                    {
                        fieldDescriptions.Add((FieldDescription)field.Description);
                    }
                }

                return fieldDescriptions;
            }
        }

        public void AddField(Field field)
        {
            if (field.Description is ShapeDescription)
            {
                ShapeField = field;
            }

            _fields.Add(field);
        }

        /// <summary>
        /// The index counts every added field, the shape included, so it need not match a position
        /// in FieldDescriptions. It returns -1 when no name matches.
        /// </summary>
        public int FindField(string name)
        {
            for (var i = 0; i < _fields.Count; i++)
            {
                var field = _fields[i];
                if (String.Compare(name, field.Description.Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
