/*
 * Reads x and y coordinates from a record dictionary using the two field names given at
 * construction.
 */
using System.Collections.Generic;
using MELVOLIN.Contracts;

namespace MELVOLIN.Pro.Module.Model
{
    class MelvolinCoordinateExtractor : ICoordinateExtractor
    {
        private readonly string _xFieldName;
        private readonly string _yFieldName;

        internal MelvolinCoordinateExtractor(string xFieldName, string yFieldName)
        {
            _xFieldName = xFieldName;
            _yFieldName = yFieldName;
        }

        public double? GetX(IDictionary<string, object> record)
        {
            // The as-cast yields null whenever the value is not a boxed double, such as an integer
            // or a database null, so callers must handle a missing coordinate.
            return record[_xFieldName] as double?;
        }

        public double? GetY(IDictionary<string, object> record)
        {
            return record[_yFieldName] as double?;
        }
    }
}
