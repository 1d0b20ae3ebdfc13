using System;
using System.Collections.Generic;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Editing.Events;
using ArcGIS.Desktop.Mapping;
using MELVOLIN.Contracts;
using GeometryType = ArcGIS.Core.Geometry.GeometryType;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// A feature layer or standalone table of the map as the dataset a table tab is connected to.
    /// </summary>
    internal interface IArcGisMapMemberWrapper : IDataset
    {
        string ObjectIdFieldName { get; }

        GeometryType GeometryType { get; }

        SpatialReference SpatialReference { get; }

        List<FieldDescription> FieldDescriptions { get; }

        MelvolinFieldMapping FieldMapping { get; set; }

        ICollection<long> SelectedIds { get; }

        int FindField(string fieldName, int invalidFieldIndex = -1);

        int CountRecords();

        IRowCursor Search();

        void Select(ICollection<long> objectIds);

        void SubscribeRowChanged(Action<RowChangedEventArgs> rowChangedAction);

        void UnsubscribeRowChanged();
    }
}
