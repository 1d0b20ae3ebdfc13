/*
 * Builds and reads five-column quality result rows and, as a one-way WPF converter, turns a
 * group's item collection into the table score of its first row. The row positions are fixed as
 * table name, quality name, table score, attribute name and attribute score. CreateRowArray and
 * the getters must therefore keep the same order.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using MELVOLIN.Contracts;

namespace MELVOLIN.Pro.Module.Model
{
    public class QualityResultItemsConverter : IValueConverter
    {
        internal object[] CreateRowArray(string tableName, string qualityName, int score, IAttributeQualityResult result)
        {
            return new object[] { tableName, qualityName, score, result.Name, result.Score };
        }

        internal object GetTableName(DataRow row)
        {
            return row[0];
        }

        internal object GetTableScore(DataRow row)
        {
            return row[2];
        }

        internal object GetAttributeName(DataRow row)
        {
            return row[3];
        }

        internal object GetAttributeScore(DataRow row)
        {
            return row[4];
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (DependencyProperty.UnsetValue == value)
            {
                return DependencyProperty.UnsetValue;
            }
            var enumerable = value as ReadOnlyObservableCollection<object>;
            if (enumerable == null)
            {
                return null;
            }
            if (enumerable.Count < 1)
            {
                return null;
            }
            var dataRowView = enumerable.First() as DataRowView;
            // The column count check rejects rows from tables without CreateRowArray's layout.
            // Rejected rows, non-collections and empty collections all yield null.
            if (dataRowView == null || 5 != dataRowView.Row.Table.Columns.Count)
            {
                return null;
            }
            // Column 2 holds the table score, the same value GetTableScore reads.
            return dataRowView.Row[2];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only source-to-target binding is supported.
            throw new NotSupportedException();
        }
    }
}
