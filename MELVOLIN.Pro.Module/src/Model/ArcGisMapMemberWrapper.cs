/*
 * Wraps one map member, either a feature layer or a standalone table, behind a common dataset
 * interface, and keeps a single wrapper per member in a static concurrent dictionary that Create
 * fills. Every member branches on which of the two references the constructor set. It tries the
 * feature layer first and falls back to null, -1, Unknown or an empty list when neither is set.
 * Object ids go through ObjectIdFieldName into CreateWhereClause, which builds the filter that the
 * id-based Search and Select use. Row-change subscription keeps its token in the wrapper so
 * UnsubscribeRowChanged can remove it later.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Input;
using ArcGIS.Core.Data;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Mapping;
using MELVOLIN.Contracts;
using MELVOLIN.Pro.Workflow;
using ArcGIS.Desktop.Editing.Events;
using ArcGIS.Core.Events;
using GeometryType = ArcGIS.Core.Geometry.GeometryType;

namespace MELVOLIN.Pro.Module.Model
{
    public class ArcGisMapMemberWrapper : IArcGisMapMemberWrapper, IDataset
    {
        /// <summary>
        /// Keyed by the map member, so repeated Create calls for the same member return the same
        /// wrapper; nothing in this class removes entries.
        /// </summary>
        static readonly IDictionary<MapMember, ArcGisMapMemberWrapper> Instances;
        /// <summary>
        /// Shared empty result of SelectedIds; every call that finds no selection returns this one
        /// instance.
        /// </summary>
        static readonly ICollection<long> EmptyIdList;

        static ArcGisMapMemberWrapper()
        {
            Instances = new ConcurrentDictionary<MapMember, ArcGisMapMemberWrapper>();
            EmptyIdList = new List<long>(0);
        }

        FeatureLayer FeatureLayer { get; }
        StandaloneTable StandaloneTable { get; }
        SubscriptionToken RowChangedEventToken { get; set; }

        /// <summary>
        /// A member that is a feature layer sets only FeatureLayer, and the table cast is tried
        /// only otherwise. Any other kind of map member leaves both null. Each wrapper starts with
        /// its own new field mapping.
        /// </summary>
        ArcGisMapMemberWrapper(MapMember mapMember)
        {
            FeatureLayer = mapMember as FeatureLayer;
            if (FeatureLayer is null)
            {
                StandaloneTable = mapMember as StandaloneTable;
            }
            FieldMapping = new MelvolinFieldMapping();
        }
        /// <summary>
        /// Only the first call for a member constructs a wrapper. Later calls return the cached
        /// one, so state such as FieldMapping and the row-changed token is shared by all callers.
        /// </summary>
        public static ArcGisMapMemberWrapper Create(MapMember mapMember)
        {
            if (Instances.TryGetValue(mapMember, out var wrapper))
            {
                return wrapper;
            }

            wrapper = new ArcGisMapMemberWrapper(mapMember);
            Instances.Add(mapMember, wrapper);
            return wrapper;
        }

        /// <summary>
        /// For a joined class or table the object id field is taken from the join's origin table,
        /// not from the joined result. The result is null when no definition is available or
        /// neither reference is set; Search(ids) then returns null and Select returns without
        /// selecting.
        /// </summary>
        public string ObjectIdFieldName
        {
            get
            {
                if (null != FeatureLayer && null != FeatureLayer.GetFeatureClass())
                {
                    if (FeatureLayer.GetFeatureClass().IsJoinedTable())
                    {
                        var table = FeatureLayer.GetFeatureClass().GetJoin().GetOriginTable();
                        if (table.GetDefinition() is not null)
                        {
                            return table.GetDefinition().GetObjectIDField();
                        }
                    }
                    else
                    {
                        if (FeatureLayer.GetFeatureClass().GetDefinition() is not null) {
                            return FeatureLayer.GetFeatureClass().GetDefinition().GetObjectIDField();
                        }
                    }
                }
                if (null != StandaloneTable && null != StandaloneTable.GetTable())
                {
                    if (StandaloneTable.GetTable().IsJoinedTable())
                    {
                        var table = StandaloneTable.GetTable().GetJoin().GetOriginTable();
                        if (table.GetDefinition() is not null) {
                            return table.GetDefinition().GetObjectIDField();
                        }
                    }
                    else
                    {
                        if (StandaloneTable.GetTable().GetDefinition() is not null) { 
                            return StandaloneTable.GetTable().GetDefinition().GetObjectIDField();
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Tables have no shape, so tables and unresolved feature classes report Unknown.
        /// </summary>
        public GeometryType GeometryType
        {
            get
            {
                if (null != FeatureLayer && null != FeatureLayer.GetFeatureClass() && null != FeatureLayer.GetFeatureClass().GetDefinition())
                {
                    return FeatureLayer.GetFeatureClass().GetDefinition().GetShapeType();
                }
                return GeometryType.Unknown;
            }
        }

        /// <summary>
        /// Null for tables and when the feature class or its definition is missing.
        /// </summary>
        public SpatialReference SpatialReference
        {
            get
            {
                if (null != FeatureLayer && null != FeatureLayer.GetFeatureClass() && null != FeatureLayer.GetFeatureClass().GetDefinition())
                {
                    return FeatureLayer.GetFeatureClass().GetDefinition().GetSpatialReference();
                }
                return null;
            }
        }

        /// <summary>
        /// Walks FieldDescriptions and compares names ignoring case, so "objectid" matches a field
        /// named OBJECTID. Returns the position of the first match, or invalidFieldIndex (-1 unless
        /// given) when nothing matches or there are no descriptions.
        /// </summary>
        public int FindField(string fieldName, int invalidFieldIndex = -1)
        {
            var descriptions = FieldDescriptions;
            if (descriptions == null)
                return invalidFieldIndex;

            var numFields = descriptions.Count;
            for (var i = 0; i < numFields; i++)
            {
                var fieldDescription = descriptions[i];
                if (string.Compare(fieldName, fieldDescription.Name, true) == 0)
                {
                    return i;
                }
            }
            return invalidFieldIndex;
        }

        /// <summary>
        /// Taken from the layer or table rather than the underlying class, so the indices FindField
        /// returns refer to this list.
        /// </summary>
        public List<FieldDescription> FieldDescriptions
        {
            get
            {
                if (null != FeatureLayer)
                {
                    return FeatureLayer.GetFieldDescriptions();
                }
                if (null != StandaloneTable)
                {
                    return StandaloneTable.GetFieldDescriptions();
                }
                return null;
            }
        }
        public MelvolinFieldMapping FieldMapping { get; set; }
        public string Name
        {
            get
            {
                if (null != FeatureLayer)
                {
                    return FeatureLayer.Name;
                }
                if (null != StandaloneTable)
                {
                    return StandaloneTable.Name;
                }
                return null;
            }
        }
        /// <summary>
        /// Returns the same map member name as Name, not the name of the underlying class or table.
        /// </summary>
        public string DatasetName
        {
            get
            {
                if (null != FeatureLayer)
                {
                    return FeatureLayer.Name;
                }
                if (null != StandaloneTable)
                {
                    return StandaloneTable.Name;
                }
                return null;
            }
        }

        /// <summary>
        /// Selecting with a null filter counts every row of the underlying class or table,
        /// regardless of the current map selection, and the selection is disposed right after
        /// counting. The long count is narrowed to int on return, and 0 is returned when neither
        /// source resolves.
        /// </summary>
        public int CountRecords()
        {
            var count = 0L;
            if (FeatureLayer is not null && FeatureLayer.GetFeatureClass() is not null) {
                using var selection = FeatureLayer.GetFeatureClass().Select(null);
                count = selection.GetCount();
            }
            if (StandaloneTable is not null && StandaloneTable.GetTable() is not null) {
                using var selection = StandaloneTable.GetTable().Select(null);
                count = selection.GetCount();
            }
            return (int)count;
        }

        /// <summary>
        /// Builds a new list of the selected ids on each call. When the selection count is below
        /// one it returns the shared EmptyIdList and creates no selection object.
        /// </summary>
        public ICollection<long> SelectedIds
        {
            get
            {
                if (FeatureLayer is not null)
                {
                    if (FeatureLayer.SelectionCount < 1) {
                        return EmptyIdList;
                    }

                    using var selection = FeatureLayer.GetSelection();
                    return new List<long>(selection.GetObjectIDs());
                }
                if (StandaloneTable is not null)
                {
                    if (StandaloneTable.SelectionCount < 1) {
                        return EmptyIdList;
                    }

                    using var selection = StandaloneTable.GetSelection();
                    return new List<long>(selection.GetObjectIDs());
                }
                return EmptyIdList;
            }
        }

        /// <summary>
        /// A null filter reads every row, and the raw cursor is wrapped so callers see the
        /// IRowCursor interface; null when neither reference is set.
        /// </summary>
        public IRowCursor Search()
        {
            if (FeatureLayer is not null) {
                return new MelvolinRowCursor(FeatureLayer.Search(null));
            }

            if (StandaloneTable is not null) {
                return new MelvolinRowCursor(StandaloneTable.Search(null));
            }

            return null;
        }

        /// <summary>
        /// Unlike Search(), this returns the raw cursor, filtered to the given ids by
        /// CreateWhereClause. An empty collection yields the "1 = 0" clause and so an empty cursor;
        /// null is returned when no object id field name is known.
        /// </summary>
        public RowCursor Search(ICollection<long> objectIds)
        {
            if (string.IsNullOrEmpty(ObjectIdFieldName))
            {
                return null;
            }
            if (FeatureLayer is not null)
            {
                var queryFilter = new QueryFilter();
                queryFilter.WhereClause = CreateWhereClause(objectIds);
                return FeatureLayer.Search(queryFilter);
            }

            if (StandaloneTable is not null)
            {
                var queryFilter = new QueryFilter();
                queryFilter.WhereClause = CreateWhereClause(objectIds);
                return StandaloneTable.Search(queryFilter);
            }

            return null;
        }

        /// <summary>
        /// An empty collection clears the selection rather than selecting through "1 = 0". This
        /// check runs before the field name check, so clearing works even without an object id
        /// field.
        /// </summary>
        public void Select(ICollection<long> objectIds)
        {
            if (0 == objectIds.Count())
            {
                if (FeatureLayer is not null)
                {
                    FeatureLayer.ClearSelection();
                }
                if (StandaloneTable is not null)
                {
                    StandaloneTable.ClearSelection();
                }
                return;
            }
            if (string.IsNullOrEmpty(ObjectIdFieldName))
            {
                return;
            }

            if (FeatureLayer is not null)
            {
                var queryFilter = new QueryFilter();
                queryFilter.WhereClause = CreateWhereClause(objectIds);
                // New replaces any existing selection instead of adding to it.
                FeatureLayer.Select(queryFilter, SelectionCombinationMethod.New);
            }
            if (StandaloneTable is not null)
            {
                var queryFilter = new QueryFilter();
                queryFilter.WhereClause = CreateWhereClause(objectIds);
                StandaloneTable.Select(queryFilter);
            }
        }

        /// <summary>
        /// For field OBJECTID and ids {3, 7, 9} this yields "OBJECTID IN (3,7,9)". The flag is set
        /// after the first id, so only later ids get a leading comma. The invariant culture keeps
        /// ids free of group separators. No ids give "1 = 0", which matches no row, as "IN ()" is
        /// no valid clause.
        /// </summary>
        private string CreateWhereClause(ICollection<long> objectIds)
        {
            if (0 == objectIds.Count)
            {
                return "1 = 0";
            }

            var whereBuilder = new StringBuilder();
            whereBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} IN (", ObjectIdFieldName);
            var afterFirst = false;
            foreach (var id in objectIds)
            {
                if (afterFirst) {
                    whereBuilder.Append(",");
                }
                whereBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}", id);
                afterFirst = true;
            }
            whereBuilder.AppendFormat(CultureInfo.InvariantCulture, ")");

            return whereBuilder.ToString();
        }

        public string ConnectionPath
        {
            get
            {
                if (FeatureLayer is not null && FeatureLayer.GetFeatureClass() is not null && FeatureLayer.GetFeatureClass().GetDatastore() is not null)
                {
                    return FeatureLayer.GetFeatureClass().GetDatastore().GetConnectionString();
                }
                if (StandaloneTable is not null && StandaloneTable.GetTable() is not null && StandaloneTable.GetTable().GetDatastore() is not null)
                {
                    return StandaloneTable.GetTable().GetDatastore().GetConnectionString();
                }
                return null;
            }
        }

        /// <summary>
        /// True only for feature layers; tables and unresolved members report false.
        /// </summary>
        public bool IsLayer { get { return FeatureLayer is not null; } }

        /// <summary>
        /// Passes the layer or table itself to geoprocessing calls; null when neither was resolved.
        /// </summary>
        public object AsGpParameter { get { return (null != FeatureLayer) ? (object)FeatureLayer : StandaloneTable; } }
        /// <summary>
        /// Needs a feature layer and an active map view. It makes the layer the view's selected
        /// layer, then executes the framework command with the given plug-in id. Returns false when
        /// the command is missing or cannot execute, or when any step throws.
        /// </summary>
        public bool AddNewLayerFromSelection()
        {
            if (FeatureLayer == null)
            {
                return false;
            }

            if (MapView.Active == null)
            {
                return false;
            }

            try
            {
                var layers = new List<Layer>();
                layers.Add(FeatureLayer);
                MapView.Active.SelectLayers(layers);

                var plugInID = "esri_mapping_createSelectionLayerButton";
                var button = FrameworkApplication.GetPlugInWrapper(plugInID, true) as ICommand;
                if (button != null && button.CanExecute(null))
                {
                    button.Execute(null);
                    return true;
                }
                return false;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Subscribe Row Changed
        /// </summary>
        public void SubscribeRowChanged(Action<RowChangedEventArgs> rowChangedAction)
        {
            // Subscribes on the feature class when there is one, otherwise on the table, and
            // nothing is subscribed when neither resolves. A second call overwrites the stored
            // token, so UnsubscribeRowChanged removes only the latest subscription.
            if (FeatureLayer is not null && FeatureLayer.GetFeatureClass() is not null)
            {
                RowChangedEventToken = RowChangedEvent.Subscribe(rowChangedAction, FeatureLayer.GetFeatureClass(), false);
                return;
            }

            if (StandaloneTable is not null && StandaloneTable.GetTable() is not null)
            {
                RowChangedEventToken = RowChangedEvent.Subscribe(rowChangedAction, StandaloneTable.GetTable(), false);
                return;
            }

        }

        /// <summary>
        /// Does nothing when no subscription was made; the token stays stored afterwards.
        /// </summary>
        public void UnsubscribeRowChanged()
        {
            if (RowChangedEventToken is not null) {
                RowChangedEvent.Unsubscribe(RowChangedEventToken);
            }
        }
    }
}
