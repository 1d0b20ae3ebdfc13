/*
 * Keeps track of which ArcGIS map members (feature layers and standalone tables) are open as
 * MELVOLIN table tabs, and keeps those tabs in step with the map. Each map member is wrapped by
 * ArcGisMapMemberWrapper and mapped to its tab. Opening a member checks its connection and
 * definition, creates the view model and tab, and counts the rows. Then, on the QueuedTask worker,
 * it streams rows into the view model in batches and builds a field mapping from ArcGIS fields to
 * view attributes. During an edit session, StartTransaction must run before CreateFeatures or
 * DeleteFeatures, because those look up the per-cache RecordCacheChanges it stores; SaveChanges or
 * DiscardChanges then closes every cache opened this way. Selection flows both ways: a map
 * selection qualifies records in tabs, and a tab's QualifiedRecordsChanged pushes its selected
 * object ids back to the map, with handlers detached or suppression flags set while one side
 * writes to the other.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using ArcGIS.Core.Data;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Editing.Events;
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Framework.Dialogs;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;
using ArcGIS.Desktop.Mapping.Events;
using AxTable;
using NLog;
using MELVOLIN.Contracts;
using MELVOLIN.Pro.Module.ViewModel;
using MELVOLIN.Pro.Workflow;
using MELVOLIN.WPF.UI.Model;
using MELVOLIN.WPF.UI.View;
using MELVOLIN.WPF.UI.ViewModel;
using FieldType = ArcGIS.Core.Data.FieldType;
using GeometryType = MELVOLIN.Contracts.GeometryType;
using IRow = MELVOLIN.Contracts.IRow;
using IRowCursor = MELVOLIN.Contracts.IRowCursor;
using MessageBox = ArcGIS.Desktop.Framework.Dialogs.MessageBox;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// Process-wide singleton reached through GetInstance. Its state lives in two instance
    /// dictionaries that are touched both from the UI thread and from inside QueuedTask.Run
    /// lambdas.
    /// </summary>
    internal class MelvolinTableModel
    {
        /// <summary>
        /// Created once by the static constructor, before any member is first used.
        /// </summary>
        private static readonly MelvolinTableModel Instance;
        /// <summary>
        /// Every method builds a fresh wrapper with ArcGisMapMemberWrapper.Create and expects
        /// ContainsKey or TryGetValue to find an existing entry, so lookups depend on the wrapper's
        /// Equals and GetHashCode comparing by the underlying member rather than by reference.
        /// </summary>
        private readonly Dictionary<IArcGisMapMemberWrapper, MelvolinTabItem> _registeredDatasets;
        /// <summary>
        /// Holds one entry per record cache that StartTransaction put into update mode; SaveChanges
        /// and DiscardChanges end those updates and clear it.
        /// </summary>
        private readonly IDictionary<IRecordCache, RecordCacheChanges> _cacheChanges;
        private readonly Logger _logger;

        static MelvolinTableModel()
        {
            Instance = new MelvolinTableModel();
        }

        private MelvolinTableModel()
        {
            _registeredDatasets = new Dictionary<IArcGisMapMemberWrapper, MelvolinTabItem>();
            _cacheChanges = new Dictionary<IRecordCache, RecordCacheChanges>();
            _logger = LogManager.GetCurrentClassLogger();
        }

        /// <summary>
        /// All callers share the single instance created in the static constructor.
        /// </summary>
        internal static MelvolinTableModel GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Hands one two-dimensional batch (rows by field definitions, in SaveAdd's column order)
        /// to the view model through AppendRecords, passing the array by ref.
        /// </summary>
        private void SendToInfoZoom(MelvolinUserControlViewModel melvolinViewModel, ref Array records,
            IEnumerable<byte[]> shapes)
        {
            melvolinViewModel.AppendRecords(ref records);
        }

        /// <summary>
        /// Opens a map member in a tab, or brings its existing tab to the front. Because the method
        /// is async void, callers return before the check on the worker finishes and cannot observe
        /// its exceptions.
        /// </summary>
        internal async void Add(MapMember mapMember)
        {
            // Connection status and definitions are read inside QueuedTask.Run, since the ArcGIS
            // Pro SDK requires these calls on its worker thread. A false result means the data
            // source is treated as unsupported.
            if (!await QueuedTask.Run(() =>
                {
                    var status = mapMember.ConnectionStatus;
                    if (ConnectionStatus.Unknown == status ||
                        ConnectionStatus.BrokenWithKnownSource == status ||
                        ConnectionStatus.BrokenWithUnknownSource == status)
                    {
                        return false;
                    }

                    try
                    {
                        // A feature layer whose feature class is null falls through to the
                        // standalone-table test, which yields false for it because the cast gives
                        // null.
                        var layer = mapMember as ArcGIS.Desktop.Mapping.FeatureLayer;
                        if (null != layer?.GetFeatureClass())
                        {
                            var definition = layer.GetFeatureClass().GetDefinition();
                            return definition != null;
                        }

                        var standaloneTable = mapMember as StandaloneTable;
                        return null != standaloneTable?.GetDefinition();
                    }
                    catch (InvalidOperationException ex)
                    {
                        _logger.Error(ex.Message);
                        return false;
                    }
                }))
            {
                // Warns the user and leaves without registering anything.
                MessageBox.Show(Application.Current.MainWindow, LocalizationResources.DatasourceNotSupportedMessage,
                    LocalizationResources.MessageBoxCaption, MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            var dataset = ArcGisMapMemberWrapper.Create(mapMember);
            // A member that is already registered gets no second tab; its existing tab is shown
            // instead.
            if (_registeredDatasets.ContainsKey(dataset))
            {
                var registeredTab = _registeredDatasets[dataset];
                var tabItemsViewModel = MelvolinModule.Current.TableViewsViewModel;
                tabItemsViewModel.ShowTabItem(registeredTab);
            }
            else
            {
                // Removing the handler before adding it means the handler is attached at most
                // once, even if this member was subscribed earlier.
                mapMember.PropertyChanged -= MapMember_PropertyChanged;
                mapMember.PropertyChanged += MapMember_PropertyChanged;
                // Resolves to the IArcGisMapMemberWrapper overload, which builds the tab and loads
                // the rows.
                Add(dataset);
            }
        }

        /// <summary>
        /// Closes the tab of each listed member through RemoveDataset; members that are not
        /// registered are passed over there.
        /// </summary>
        internal void Remove(IEnumerable<MapMember> mapMembers)
        {
            foreach (var mapMember in mapMembers)
            {
                var dataset = ArcGisMapMemberWrapper.Create(mapMember);
                RemoveDataset(dataset);
            }
        }

        /// <summary>
        /// Prepares every registered tab among the members for an edit session. It starts the view
        /// model's transaction and, when the tab has a record cache that is not already updating,
        /// puts that cache into update mode and records a new RecordCacheChanges for it.
        /// </summary>
        internal void StartTransaction(IEnumerable<MapMember> mapMembers)
        {
            foreach (var mapMember in mapMembers)
            {
                // Contains and the TryGetValue below both resolve the member; only the second one
                // also gives the tab item.
                if (!Contains(mapMember))
                {
                    continue;
                }

                var dataset = ArcGisMapMemberWrapper.Create(mapMember);
                if (!_registeredDatasets.TryGetValue(dataset, out var melvolinTabItem))
                {
                    continue;
                }

                var melvolinViewModel = melvolinTabItem.MelvolinView.ViewModel;
                melvolinViewModel.StartTransaction();
                var recordCache = melvolinViewModel.RecordCache;
                // A tab without a cache, or whose cache is already updating, gets its view-model
                // transaction but no new _cacheChanges entry. CreateFeatures and DeleteFeatures
                // later index _cacheChanges by the cache and throw KeyNotFoundException when the
                // entry is absent.
                if (null == recordCache || recordCache.IsUpdating)
                {
                    continue;
                }

                recordCache.StartUpdate();
                var recordCacheChanges = new RecordCacheChanges(recordCache);
                _cacheChanges.Add(recordCache, recordCacheChanges);
            }
        }

        /// <summary>
        /// Ends only the view-model transaction of each registered tab. Record caches stay in
        /// update mode until SaveChanges or DiscardChanges runs.
        /// </summary>
        internal void EndTransaction(IEnumerable<MapMember> mapMembers)
        {
            foreach (var mapMember in mapMembers)
            {
                if (!Contains(mapMember))
                {
                    continue;
                }

                var dataset = ArcGisMapMemberWrapper.Create(mapMember);
                if (!_registeredDatasets.TryGetValue(dataset, out var melvolinTabItem))
                {
                    continue;
                }

                var melvolinViewModel = melvolinTabItem.MelvolinView.ViewModel;
                melvolinViewModel.EndTransaction();
            }
        }

        /// <summary>
        /// Commits every cache opened by StartTransaction with EndUpdate(true), then forgets them
        /// all.
        /// </summary>
        internal void SaveChanges()
        {
            foreach (var cache in _cacheChanges.Keys)
            {
                cache.EndUpdate(true);
            }

            _cacheChanges.Clear();
        }

        /// <summary>
        /// Rolls back every cache opened by StartTransaction with EndUpdate(false), then forgets
        /// them all.
        /// </summary>
        internal void DiscardChanges()
        {
            foreach (var cache in _cacheChanges.Keys)
            {
                cache.EndUpdate(false);
            }

            _cacheChanges.Clear();
        }

        /// <summary>
        /// Pairs ArcGIS fields with view attributes by position. All leaf attributes except the
        /// shape attributes (matched by Uuid) are queued in their iterator order. The fields are
        /// then walked in order, and each OID or supported scalar field takes the next queued
        /// attribute. For example, fields OBJECTID, NAME, SHAPE, AREA and queued attributes A0, A1,
        /// A2 give OBJECTID→A0, NAME→A1, SHAPE→shape attributes and AREA→A2.
        /// </summary>
        private MelvolinFieldMapping GetFieldMapping(IList<FieldDescription> fields, IAttributeIterator attributes,
            IList<IAttribute> shapeAttributes)
        {
            var fieldMapping = new MelvolinFieldMapping();
            // If Start returns false, the mapping is returned empty and no field is bound.
            if (attributes.Start())
            {
                var leafAttributes = new Queue<IAttribute>();
                // Count is read once, and MoveNext is called exactly that many times;
                // non-IAttribute items and shape attributes are skipped.
                var size = attributes.Count;
                for (var i = 0; i < size; i++)
                {
                    var attribute = attributes.MoveNext() as IAttribute;
                    if (null != attribute && !ContainsAttribute(shapeAttributes, attribute))
                    {
                        leafAttributes.Enqueue(attribute);
                    }
                }

                foreach (var fieldDescription in fields)
                {
                    if (FieldType.OID == fieldDescription.Type)
                    {
                        // Dequeue throws InvalidOperationException when no attribute is left. The
                        // scalar branch below uses TryDequeue, so a scalar field without a
                        // remaining attribute is simply left unmapped.
                        var attribute = leafAttributes.Dequeue();
                        fieldMapping.AddField(fieldDescription, new MelvolinSimpleAttribute(attribute));
                    }
                    else
                    {
                        // ReSharper disable once MergeIntoPattern
                        // ReSharper disable once MissingBlockBraces
                        if (
                            FieldType.String == fieldDescription.Type ||
                            FieldType.Integer == fieldDescription.Type ||
                            FieldType.Single == fieldDescription.Type ||
                            FieldType.Double == fieldDescription.Type ||
                            FieldType.Date == fieldDescription.Type ||
                            FieldType.SmallInteger == fieldDescription.Type ||
                            FieldType.GlobalID == fieldDescription.Type ||
                            FieldType.GUID == fieldDescription.Type
                           )
                        {
                            IAttribute attribute = null;
                            if (leafAttributes.TryDequeue(out attribute))
                            {
                                fieldMapping.AddField(fieldDescription, new MelvolinSimpleAttribute(attribute));
                            }
                        }
                        else if (FieldType.Geometry == fieldDescription.Type)
                        {
                            // Two shape attributes bind the geometry field as a point, from the
                            // first and second entries in that order; one binds it as a generic
                            // geometry; any other count leaves the geometry field unmapped.
                            if (2 == shapeAttributes.Count)
                            {
                                fieldMapping.AddField(fieldDescription,
                                    new MelvolinPointAttribute(shapeAttributes[0], shapeAttributes[1]));
                            }
                            else if (1 == shapeAttributes.Count)
                            {
                                fieldMapping.AddField(fieldDescription,
                                    new MelvolinGeometryAttribute(shapeAttributes[0]));
                            }
                        }
                    }
                }
            }

            return fieldMapping;
        }

        /// <summary>
        /// Linear scan that compares Uuid strings with an ordinal, case-sensitive comparison; the
        /// first match returns true.
        /// </summary>
        private static bool ContainsAttribute(IEnumerable<IAttribute> attributes, IAttribute attribute)
        {
            foreach (var attr in attributes)
            {
                if (0 == String.CompareOrdinal(attr.Uuid, attribute.Uuid))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Mirrors newly created ArcGIS rows into their tabs. For each registered member it reads
        /// the rows by object id, creates one view record per row, and fills it through the
        /// dataset's field mapping. The returned list holds the RecordCacheChanges of every tab
        /// that has a record cache.
        /// </summary>
        internal IList<RecordCacheChanges> CreateFeatures(Dictionary<MapMember, List<long>> creates)
        {
            var updatedCacheChanges = new List<RecordCacheChanges>();
            foreach (var kvp in creates)
            {
                var mapMember = kvp.Key;
                if (!Contains(mapMember))
                {
                    continue;
                }

                var dataset = ArcGisMapMemberWrapper.Create(mapMember);
                if (!_registeredDatasets.TryGetValue(dataset, out var melvolinTabItem))
                {
                    continue;
                }

                var melvolinViewModel = melvolinTabItem.MelvolinView.ViewModel;

                var mapping = dataset.FieldMapping;

                var recordCache = melvolinViewModel.RecordCache;
                RecordCacheChanges recordCacheChanges = null;
                if (null != recordCache)
                {
                    // Requires StartTransaction to have recorded this cache; otherwise the
                    // dictionary indexer throws KeyNotFoundException.
                    recordCacheChanges = _cacheChanges[recordCache];
                    updatedCacheChanges.Add(recordCacheChanges);
                }

                var ids = kvp.Value;
                // The cursor returns only the rows whose object ids were passed in, and each one
                // becomes exactly one new record.
                using (var rowCursor = dataset.Search(new Collection<long>(ids.ToArray())))
                {
                    // A single MelvolinRecord wrapper is reused, and only its RawRecord is repointed
                    // for each new row.
                    MelvolinRecord melvolinRecord = null;
                    while (rowCursor.MoveNext())
                    {
                        // The record is created before the row is read, so every row consumed by
                        // the cursor adds a record even if filling its values fails later.
                        var record = melvolinViewModel.CreateRecord();
                        if (null == melvolinRecord)
                        {
                            melvolinRecord = new MelvolinRecord(record);
                        }
                        else
                        {
                            melvolinRecord.RawRecord = record;
                        }

                        var row = rowCursor.Current;
                        var objid = row.GetObjectID();
                        foreach (var attributeMapping in mapping.Entries)
                        {
                            var fieldDescription = attributeMapping.Key;
                            var melvolinAttribute = attributeMapping.Value;
                            var value = row[fieldDescription.Name];
                            // OID values are written as cache ids, not ArcGIS object ids. A row
                            // with object id 57 that the cache already knows receives the cache's
                            // id for 57. An unknown 57 gets a freshly generated id, which is
                            // stored as 57→id and written into the record.
                            if (null != recordCache && FieldType.OID == fieldDescription.Type)
                            {
                                if (recordCache.ContainsObjectId(objid))
                                {
                                    value = recordCache.GetId(objid);
                                }
                                else
                                {
                                    var id = recordCache.GenerateId();
                                    recordCache.Add(objid, id);
                                    value = id;
                                }

                                // The object id is pushed for every OID field of every created
                                // row, whether the cache already knew it or not.
                                recordCacheChanges?.CreatedObjectIds.Push(objid);
                            }

                            melvolinAttribute.SetValue(melvolinRecord, value);
                        }
                    }

                    // Refresh runs once per member, after all of its rows have been filled.
                    melvolinViewModel.Refresh();
                }
            }

            return updatedCacheChanges;
        }

        /// <summary>
        /// Row-changed callback that Add subscribes on the worker through SubscribeRowChanged. It
        /// collects the names of the fields whose values changed in the edited row; fields that
        /// FindField cannot resolve (index below zero) are skipped.
        /// </summary>
        private void RowChanged(RowChangedEventArgs evt)
        {
            var columnNames = new HashSet<string>();
            foreach (var field in evt.Row.GetFields())
            {
                var index = evt.Row.FindField(field.Name);
                if (0 <= index)
                {
                    if (evt.Row.HasValueChanged(index))
                    {
                        columnNames.Add(field.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors modified ArcGIS rows into their tabs. Current values are read through the field
        /// mapping on the calling thread, and the records are then located and overwritten on the
        /// UI dispatcher. Tabs whose IdentifierAttribute is not an IAttribute are skipped, because
        /// records are located through that attribute.
        /// </summary>
        internal void ModifyFeatures(Dictionary<MapMember, List<long>> modifies)
        {
            foreach (var kvp in modifies)
            {
                var mapMember = kvp.Key;
                if (!Contains(mapMember))
                {
                    continue;
                }

                var dataset = ArcGisMapMemberWrapper.Create(mapMember);
                if (!_registeredDatasets.TryGetValue(dataset, out var melvolinTabItem))
                {
                    continue;
                }

                var melvolinViewModel = melvolinTabItem.MelvolinView.ViewModel;
                var recordCache = melvolinViewModel.RecordCache;
                if (melvolinViewModel.IdentifierAttribute is not IAttribute idAttribute)
                {
                    continue;
                }

                var objectIds = kvp.Value;
                // Maps each object id to the new attribute values of its row; Dictionary.Add
                // throws if the cursor yields the same object id twice.
                var modifiedRecords = new Dictionary<long, IDictionary<IMelvolinAttribute, object>>(objectIds.Count);
                using (var rowCursor = dataset.Search(new Collection<long>(objectIds.ToArray())))
                {
                    var mapping = dataset.FieldMapping;
                    while (rowCursor.MoveNext())
                    {
                        var attributes = new Dictionary<IMelvolinAttribute, object>();
                        var row = rowCursor.Current;
                        var objId = row.GetObjectID();
                        foreach (var attributeMapping in mapping.Entries)
                        {
                            var fieldDescription = attributeMapping.Key;
                            var melvolinAttribute = attributeMapping.Value;
                            var value = row[fieldDescription.Name];
                            // Unlike CreateFeatures, this branch generates no ids: the object id
                            // is translated with GetId, so it has to be in the cache already.
                            if (null != recordCache && FieldType.OID == fieldDescription.Type)
                            {
                                value = recordCache.GetId(objId);
                            }

                            attributes.Add(melvolinAttribute, value);
                        }

                        modifiedRecords.Add(objId, attributes);
                    }
                }

                // Dispatcher.Invoke blocks the calling thread until the UI update has finished, so
                // members are applied one after another.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // When any records are qualified, only qualified records are searched. A
                    // modified row that is not among the searched records is missing from found
                    // and is skipped.
                    var found = 0 < melvolinViewModel.QualifiedRecordCount
                        ? melvolinViewModel.FindQualifiedRecords(objectIds, idAttribute)
                        : melvolinViewModel.FindRecords(objectIds, idAttribute);
                    foreach (var modifiedRecord in modifiedRecords)
                    {
                        var objectId = modifiedRecord.Key;
                        if (found.TryGetValue(objectId, out var record))
                        {
                            var melvolinRecord = new MelvolinRecord(record);
                            foreach (var attributeValue in modifiedRecord.Value)
                            {
                                var melvolinAttribute = attributeValue.Key;
                                var value = attributeValue.Value;
                                melvolinAttribute.SetValue(melvolinRecord, value);
                            }
                        }
                    }

                    melvolinViewModel.Refresh();
                });

            }
        }

        /// <summary>
        /// Removes deleted rows from their tabs and from each tab's record cache. For every object
        /// id it pushes a pair of the ArcGIS object id and the cache id the cache held for it,
        /// which is kept in the local named objectId. It returns the RecordCacheChanges of each tab
        /// that has a cache.
        /// </summary>
        internal IList<RecordCacheChanges> DeleteFeatures(Dictionary<MapMember, List<long>> deletes)
        {
            var changes = new List<RecordCacheChanges>();
            foreach (var kvp in deletes)
            {
                var mapMember = kvp.Key;
                if (!Contains(mapMember))
                {
                    continue;
                }

                var dataset = ArcGisMapMemberWrapper.Create(mapMember);
                // The TryGetValue on deletes always succeeds while enumerating deletes itself; it
                // only yields the same list as kvp.Value.
                if (!_registeredDatasets.TryGetValue(dataset, out var melvolinTabItem) ||
                    !deletes.TryGetValue(mapMember, out var ids))
                {
                    continue;
                }

                var melvolinViewModel = melvolinTabItem.MelvolinView.ViewModel;
                melvolinViewModel.DeleteRecords(ids);
                var recordCache = melvolinViewModel.RecordCache;
                if (null != recordCache)
                {
                    // Throws KeyNotFoundException if StartTransaction did not record this cache.
                    var recordCacheChanges = _cacheChanges[recordCache];
                    foreach (var id in ids)
                    {
                        // GetId has to run before Remove, because Remove drops the entry that
                        // GetId reads.
                        var objectId = recordCache.GetId(id);
                        recordCache.Remove(id);
                        recordCacheChanges.DeletedObjectIds.Push(new KeyValuePair<long, long>(id, objectId));
                    }

                    changes.Add(recordCacheChanges);
                }

                melvolinViewModel.Refresh();
            }

            return changes;
        }

        /// <summary>
        /// True when a wrapper built from the member is already a key, which depends on the
        /// wrapper's value equality.
        /// </summary>
        internal bool Contains(MapMember mapMember)
        {
            var dataset = ArcGisMapMemberWrapper.Create(mapMember);
            return _registeredDatasets.ContainsKey(dataset);
        }

        /// <summary>
        /// Unlike Remove, the tab stays open; only its link to the map member is dropped. Returns
        /// false when the member was not registered.
        /// </summary>
        internal bool Disconnect(MapMember mapMember)
        {
            var dataset = ArcGisMapMemberWrapper.Create(mapMember);
            return Disconnect(dataset);
        }

        private bool Disconnect(IArcGisMapMemberWrapper dataset)
        {
            // TryGetValue fetches the tab before Remove deletes the entry; both succeed together
            // for a registered dataset.
            if (_registeredDatasets.TryGetValue(dataset, out var melvolinTabItem) &&
                _registeredDatasets.Remove(dataset))
            {
                var melvolinViewModel = melvolinTabItem.MelvolinView.ViewModel;
                // Handlers are detached before IsConnected is cleared. If setting that flag raises
                // ConnectionChanged, ConnectionChanged here is no longer attached and does not
                // call Disconnect again.
                melvolinViewModel.ConnectionChanged -= ConnectionChanged;
                melvolinViewModel.QualifiedRecordsChanged -= QualifiedRecordsChanged;
                melvolinViewModel.IsConnected = false;
                melvolinViewModel.ConnectedDataset = null;
                // Clearing the header image is best effort; a failure is only logged and the
                // method still reports success.
                try
                {
                    melvolinTabItem.HeaderImage = null;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex.Message);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Qualifies the given ids in one member's tab without echoing the change back to the map.
        /// The handler is detached and SuppressEvents set for the call, and both are restored in
        /// finally even when QualifyRecords throws. Returns the wrapper when the member is
        /// registered, otherwise null.
        /// </summary>
        internal IArcGisMapMemberWrapper UpdateSelection(MapMember mapMember, List<long> recordIds)
        {
            var dataset = ArcGisMapMemberWrapper.Create(mapMember);
            if (_registeredDatasets.TryGetValue(dataset, out var melvolinTabItem))
            {
                var melvolinViewModel = melvolinTabItem.MelvolinView.ViewModel;
                melvolinViewModel.QualifiedRecordsChanged -= QualifiedRecordsChanged;
                melvolinViewModel.SuppressEvents = true;
                try
                {
                    melvolinViewModel.QualifyRecords(recordIds);
                    return dataset;
                }
                finally
                {
                    melvolinViewModel.QualifiedRecordsChanged += QualifiedRecordsChanged;
                    melvolinViewModel.SuppressEvents = false;
                }
            }

            return null;
        }

        /// <summary>
        /// Applies a full map selection to all tabs: every registered dataset that is absent from
        /// mapSelection is cleared. For example, with tabs A, B and C registered and a selection of
        /// only A→[1, 2], A qualifies 1 and 2 while B and C qualify nothing.
        /// </summary>
        internal void UpdateSelection(Dictionary<MapMember, List<long>> mapSelection)
        {
            // Copy of the keys; removing matched datasets from this set leaves _registeredDatasets
            // untouched.
            var datasets = new HashSet<IArcGisMapMemberWrapper>(_registeredDatasets.Keys);
            foreach (var mapMember in mapSelection.Keys)
            {
                var recordIds = mapSelection[mapMember];
                var dataset = UpdateSelection(mapMember, recordIds);
                if (null != dataset)
                {
                    datasets.Remove(dataset);
                }
            }

            // A single empty list is shared by all the datasets being cleared.
            var emptyRecordIds = new List<long>();
            foreach (var dataset in datasets)
            {
                if (_registeredDatasets.TryGetValue(dataset, out var melvolinTabItem))
                {
                    var melvolinViewModel = melvolinTabItem.MelvolinView.ViewModel;
                    melvolinViewModel.QualifiedRecordsChanged -= QualifiedRecordsChanged;
                    melvolinViewModel.SuppressEvents = true;
                    try
                    {
                        melvolinViewModel.QualifyRecords(emptyRecordIds);
                    }
                    finally
                    {
                        melvolinViewModel.QualifiedRecordsChanged += QualifiedRecordsChanged;
                        melvolinViewModel.SuppressEvents = false;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps a tab's header in step with its map member's name; property names are compared
        /// case-insensitively, and any other property change is ignored.
        /// </summary>
        private void MapMember_PropertyChanged(object sender, PropertyChangedEventArgs evt)
        {
            if (sender is not MapMember mapMember)
            {
                return;
            }

            if (0 == string.Compare(evt.PropertyName, nameof(MapMember.Name), StringComparison.OrdinalIgnoreCase))
            {
                var dataset = ArcGisMapMemberWrapper.Create(mapMember);
                if (_registeredDatasets.TryGetValue(dataset, out var melvolinTabItem))
                {
                    melvolinTabItem.Header = dataset.Name;
                }
            }
        }

        /// <summary>
        /// Raised from SaveAdd with a null sender when cancellation is requested during a load.
        /// RemoveDataset is marshalled to the UI thread with Dispatcher.Invoke, which blocks the
        /// worker until the tab is gone.
        /// </summary>
        private void TransferCancelled(object sender, EventArgs evt)
        {
            if (evt is ProgressEventArgs progressEventArgs)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    RemoveDataset(progressEventArgs.Dataset);
                });
            }
        }

        /// <summary>
        /// Fully closes a dataset: it unregisters it, cancels any open view-model transaction,
        /// removes the tab, detaches both handlers and drops the row-changed subscription. A
        /// dataset that is not registered is left alone.
        /// </summary>
        private void RemoveDataset(IArcGisMapMemberWrapper dataset)
        {
            if (_registeredDatasets.TryGetValue(dataset, out var melvolinTabItem) &&
                _registeredDatasets.Remove(dataset))
            {
                var melvolinViewModel = melvolinTabItem.MelvolinView.ViewModel;
                if (melvolinViewModel.IsInTransaction)
                {
                    melvolinViewModel.CancelTransaction();
                }

                var tabItemsViewModel = MelvolinModule.Current.TableViewsViewModel;
                tabItemsViewModel.RemoveTabItem(melvolinTabItem);
                melvolinViewModel.ConnectionChanged -= ConnectionChanged;
                melvolinViewModel.QualifiedRecordsChanged -= QualifiedRecordsChanged;

                // On the worker thread the unsubscription runs directly; otherwise it is queued
                // with QueuedTask.Run and not awaited, so this method can return before it
                // completes.
                if (QueuedTask.OnWorker)
                {
                    dataset.UnsubscribeRowChanged();
                }
                else
                {
                    QueuedTask.Run(() => { dataset.UnsubscribeRowChanged(); });
                }
            }
        }

        /// <summary>
        /// Closes a tab from the UI side. The owning dataset is found by reference comparison; a
        /// tab with no dataset is only taken out of the tab list, while a registered one goes
        /// through RemoveDataset, which removes the tab as well.
        /// </summary>
        internal void RemoveTabItem(MelvolinTabItem melvolinTabItem)
        {
            IArcGisMapMemberWrapper dataset = null;
            foreach (var kvp in _registeredDatasets)
            {
                if (kvp.Value == melvolinTabItem)
                {
                    dataset = kvp.Key;
                    break;
                }
            }

            if (null == dataset)
            {
                var tabItemsViewModel = MelvolinModule.Current.TableViewsViewModel;
                tabItemsViewModel.RemoveTabItem(melvolinTabItem);
            }
            else
            {
                RemoveDataset(dataset);
            }
        }

        /// <summary>
        /// Iterates a copy of the keys, because RemoveDataset removes entries and changing a
        /// Dictionary during enumeration throws InvalidOperationException.
        /// </summary>
        internal void RemoveAll()
        {
            var datasets = new List<IArcGisMapMemberWrapper>(_registeredDatasets.Keys);
            foreach (var dataset in datasets)
            {
                RemoveDataset(dataset);
            }
        }

        /// <summary>
        /// Creates and fills a new tab for a wrapped map member. It builds the view, registers it
        /// and starts a transaction, then counts rows on the worker and undoes everything if
        /// counting fails. Next, on the worker, it applies the current selection, streams all rows
        /// through SaveAdd and derives a geometry definition. A UI-thread continuation finally ends
        /// the transaction and marks the tab connected.
        /// </summary>
        internal async void Add(IArcGisMapMemberWrapper mapMemberWrapper)
        {
            var tabItemsViewModel = MelvolinModule.Current.TableViewsViewModel;

            #region create MELVOLIN views

            var melvolinViewModel = new MelvolinUserControlViewModel();
            var melvolinView = new MelvolinUserControl(melvolinViewModel);
            var melvolinTabItem = new MelvolinTabItem
            {
                Header = mapMemberWrapper.Name,
                MelvolinView = melvolinView,
            };

            // A missing header image is only logged; the tab is still created without an icon.
            try
            {
                melvolinTabItem.HeaderImage = await GetHeaderImageAsync(mapMemberWrapper);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

            // Registration happens before any rows are loaded, so Contains is already true during
            // loading, and a second Add for the same member shows this tab.
            _registeredDatasets.Add(mapMemberWrapper, melvolinTabItem);
            melvolinViewModel.ConnectionChanged += ConnectionChanged;
            melvolinViewModel.QualifiedRecordsChanged += QualifiedRecordsChanged;
            tabItemsViewModel.AddTabItem(melvolinTabItem, true);
            // The transaction stays open for the whole load. The final continuation finishes the
            // tab only while IsInTransaction is still true, and RemoveDataset cancels the
            // transaction of a tab that is removed mid-load.
            melvolinViewModel.StartTransaction();

            #endregion

            #region get row count

            var rowCount = 0;
            await QueuedTask.Run(() =>
            {
                try
                {
                    rowCount = mapMemberWrapper.CountRecords();
                }
                catch (Exception ex)
                {
                    // int.MaxValue is the failure marker, tested right after the await; the
                    // rollback below reverses the registration, handlers and transaction in the
                    // same order they were set up.
                    rowCount = int.MaxValue;
                    _logger.Error(ex.Message);
                }
            });
            if (int.MaxValue == rowCount)
            {
                tabItemsViewModel.RemoveTabItem(melvolinTabItem);
                _registeredDatasets.Remove(mapMemberWrapper);
                melvolinViewModel.ConnectionChanged -= ConnectionChanged;
                melvolinViewModel.QualifiedRecordsChanged -= QualifiedRecordsChanged;
                melvolinViewModel.CancelTransaction();
                MessageBox.Show(Application.Current.MainWindow, LocalizationResources.GettingRowCountFailed,
                    LocalizationResources.MessageBoxCaption, MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            #endregion

            #region Load in pieces

            IProgressable progressable;
            // Up to 100000 rows use a SimpleProgress; 100001 rows or more use a progress dialog
            // with a cancel option.
            if (rowCount <= 100000)
            {
                progressable = new SimpleProgress
                {
                    MaxCount = rowCount,
                };
            }
            else
            {
                progressable = new ProgessWithDialog(LocalizationResources.ProgressLoadingDataMessage,
                    LocalizationResources.ProgressCancelLoadingDataCaption)
                {
                    MaxCount = rowCount,
                };
            }

            // Carries the progress object and the dataset, so TransferCancelled can find which tab
            // to remove.
            var evt = new ProgressEventArgs
            {
                Progressable = progressable,
                Dataset = mapMemberWrapper
            };

            // The scheduler is captured here, while execution is still on the calling
            // synchronization context.
            var uiThread = TaskScheduler.FromCurrentSynchronizationContext();
            MelvolinGeometryDefinition geometryDefinition = null;
            // The progressor is passed to QueuedTask.Run so that progress shows during the load.
            // ContinueWith uses TaskContinuationOptions.None, so the continuation runs on the UI
            // scheduler whether the worker lambda completed or faulted, and the await waits for
            // that continuation.
            await QueuedTask
                .Run(() =>
                {
                    // The subscription is made on the worker; RemoveDataset undoes it.
                    mapMemberWrapper.SubscribeRowChanged(RowChanged);
                    melvolinViewModel.SourceName = mapMemberWrapper.DatasetName;
                    var selectedIds = mapMemberWrapper.SelectedIds;
                    // The map's current selection is qualified before any rows are appended.
                    if (selectedIds.Any())
                    {
                        melvolinViewModel.QualifyRecords(selectedIds);
                    }

                    SaveAdd(mapMemberWrapper, melvolinViewModel, uiThread, evt);
                    var spatialRef = mapMemberWrapper.SpatialReference;
                    // A geometry definition is built only for a spatial reference with a nonzero
                    // Wkid; geometry types other than point, polyline and polygon stay None.
                    if (null != spatialRef && 0 != spatialRef.Wkid)
                    {
                        geometryDefinition = new MelvolinGeometryDefinition();
                        geometryDefinition.GeometryType = GeometryType.None;
                        switch (mapMemberWrapper.GeometryType)
                        {
                            case ArcGIS.Core.Geometry.GeometryType.Point:
                                geometryDefinition.GeometryType = GeometryType.Point;
                                break;
                            case ArcGIS.Core.Geometry.GeometryType.Polyline:
                                geometryDefinition.GeometryType = GeometryType.Polyline;
                                break;
                            case ArcGIS.Core.Geometry.GeometryType.Polygon:
                                geometryDefinition.GeometryType = GeometryType.Polygon;
                                break;
                        }

                        geometryDefinition.SpatialReference = new MelvolinSpatialReference
                        {
                            Wkid = spatialRef.Wkid
                        };
                    }
                }, progressable.Progressor)
                .ContinueWith(task =>
                    {
                        // Skipped when the tab was removed or its transaction cancelled during the
                        // load.
                        if (melvolinViewModel.IsInTransaction)
                        {
                            melvolinViewModel.EndTransaction();
                            melvolinViewModel.IsConnected = true;
                            melvolinViewModel.ConnectedDataset = mapMemberWrapper;
                            if (null != geometryDefinition)
                            {
                                // Only a Point definition passes this test, because None, Polyline
                                // and Polygon are excluded and the switch above sets no other
                                // value; polyline and polygon tabs are connected without a
                                // geometry definition.
                                if (GeometryType.None != geometryDefinition.GeometryType &&
                                    GeometryType.Polyline != geometryDefinition.GeometryType &&
                                    GeometryType.Polygon != geometryDefinition.GeometryType)
                                {
                                    melvolinViewModel.GeometryDefinition = geometryDefinition;
                                }
                            }

                            melvolinViewModel.Refresh();
                            tabItemsViewModel.ShowTabItem(melvolinTabItem);
                        }
                    }, System.Threading.CancellationToken.None, TaskContinuationOptions.None,
                    TaskScheduler.FromCurrentSynchronizationContext());

            #endregion
        }

        /// <summary>
        /// Builds the tab icon inside BeginInit/EndInit, reading the geometry type on the worker.
        /// Every branch of the switch sets the same pair of pack URIs: the ArcGIS desktop resource
        /// image first, and the MELVOLIN.WPF.UI image if constructing the first URI throws.
        /// </summary>
        private static async Task<BitmapImage> GetHeaderImageAsync(IArcGisMapMemberWrapper mapMemberWrapper)
        {
            var headerImage = new BitmapImage();
            // UriSource has to be set between BeginInit and EndInit; EndInit starts the load from
            // that source.
            headerImage.BeginInit();
            var geometryType = ArcGIS.Core.Geometry.GeometryType.Unknown;
            // If reading the geometry type throws, the exception reaches the caller, and the
            // callers only log it.
            await QueuedTask.Run(() => { geometryType = mapMemberWrapper.GeometryType; });
            switch (geometryType)
            {
                case ArcGIS.Core.Geometry.GeometryType.Unknown:
                    try
                    {
                        headerImage.UriSource = new Uri(
                            "pack://application:,,,/ArcGIS.Desktop.Resources;component/Images/TableOpen16.png",
                            UriKind.Absolute);
                    }
                    catch (Exception)
                    {
                        headerImage.UriSource = new Uri(
                            "pack://application:,,,/MELVOLIN.WPF.UI;component/Images/Modern_UI_Icons/light/appbar.column.three.png",
                            UriKind.Absolute);
                    }

                    break;
                case ArcGIS.Core.Geometry.GeometryType.Polygon:
                    try
                    {
                        headerImage.UriSource = new Uri(
                            "pack://application:,,,/ArcGIS.Desktop.Resources;component/Images/TableOpen16.png",
                            UriKind.Absolute);
                    }
                    catch (Exception)
                    {
                        headerImage.UriSource = new Uri(
                            "pack://application:,,,/MELVOLIN.WPF.UI;component/Images/Modern_UI_Icons/light/appbar.column.three.png",
                            UriKind.Absolute);
                    }

                    break;
                case ArcGIS.Core.Geometry.GeometryType.Polyline:
                    try
                    {
                        headerImage.UriSource = new Uri(
                            "pack://application:,,,/ArcGIS.Desktop.Resources;component/Images/TableOpen16.png",
                            UriKind.Absolute);
                    }
                    catch (Exception)
                    {
                        headerImage.UriSource = new Uri(
                            "pack://application:,,,/MELVOLIN.WPF.UI;component/Images/Modern_UI_Icons/light/appbar.column.three.png",
                            UriKind.Absolute);
                    }

                    break;
                default:
                    try
                    {
                        headerImage.UriSource = new Uri(
                            "pack://application:,,,/ArcGIS.Desktop.Resources;component/Images/TableOpen16.png",
                            UriKind.Absolute);
                    }
                    catch (Exception)
                    {
                        headerImage.UriSource = new Uri(
                            "pack://application:,,,/MELVOLIN.WPF.UI;component/Images/Modern_UI_Icons/light/appbar.column.three.png",
                            UriKind.Absolute);
                    }

                    break;
            }

            // Errors raised while loading the image surface here and are caught and logged by the
            // callers.
            headerImage.EndInit();
            return headerImage;
        }

        /// <summary>
        /// Binds an existing tab, which already holds data, to a map member without reloading rows.
        /// It refuses when the member is already registered or the tab is already bound to another
        /// dataset. Otherwise it marks the view connected and builds the field mapping from the
        /// tab's existing attributes on the worker.
        /// </summary>
        internal async void Register(MapMember mapMember, MelvolinTabItem tabItem)
        {
            var dataset = ArcGisMapMemberWrapper.Create(mapMember);
            if (_registeredDatasets.ContainsKey(dataset))
            {
                return;
            }

            // A tab is bound to at most one dataset.
            if (HasRegisteredDataset(tabItem))
            {
                return;
            }

            // Unlike Add(MapMember), the handler is added without removing it first.
            mapMember.PropertyChanged += MapMember_PropertyChanged;
            _registeredDatasets.Add(dataset, tabItem);
            var melvolinViewModel = tabItem.MelvolinView.ViewModel;
            melvolinViewModel.IsConnected = true;
            melvolinViewModel.ConnectedDataset = dataset;
            melvolinViewModel.ConnectionChanged += ConnectionChanged;
            melvolinViewModel.QualifiedRecordsChanged += QualifiedRecordsChanged;

            try
            {
                tabItem.HeaderImage = await GetHeaderImageAsync(dataset);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

            // Both attribute lists are read on the calling thread before the worker builds the
            // mapping from them.
            var attributes = melvolinViewModel.GetAllLeafAttributes();
            var shapeAttributes = melvolinViewModel.GetSortedShapeAttributes();
            await QueuedTask.Run(() =>
            {
                dataset.FieldMapping = GetFieldMapping(dataset.FieldDescriptions, attributes, shapeAttributes);
            });

            var tabItemsViewModel = MelvolinModule.Current.TableViewsViewModel;
            tabItemsViewModel.ShowTabItem(tabItem);
        }

        /// <summary>
        /// Linear scan that compares tab items by reference.
        /// </summary>
        internal bool HasRegisteredDataset(MelvolinTabItem tabItem)
        {
            foreach (var kvp in _registeredDatasets)
            {
                if (kvp.Value == tabItem)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unbinds every dataset mapped to the given tab. The keys are collected first and removed
        /// afterwards, because removing entries during enumeration would throw.
        /// </summary>
        private void RemoveAlreadyRegisteredDatasets(MelvolinTabItem tabItem)
        {
            var datasets = new List<IArcGisMapMemberWrapper>();
            foreach (var kvp in _registeredDatasets)
            {
                if (kvp.Value == tabItem)
                {
                    datasets.Add(kvp.Key);
                }
            }

            foreach (var dataset in datasets)
            {
                _registeredDatasets.Remove(dataset);
            }
        }

        /// <summary>
        /// Pushes the tab's selected object ids to the map selection on the worker.
        /// SuppressMapSelectionEvents is set for the duration and reset in finally even if Select
        /// throws; errors are only logged. Being async void, its callers do not wait for the
        /// selection to finish.
        /// </summary>
        internal async void UpdateSelection(IArcGisMapMemberWrapper dataset, MelvolinTabItem tabItem)
        {
            await QueuedTask.Run(() =>
            {
                MelvolinModule.Current.SuppressMapSelectionEvents = true;
                try
                {
                    dataset.Select(tabItem.MelvolinView.ViewModel.SelectedObjectIds);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex.Message);
                }
                finally
                {
                    MelvolinModule.Current.SuppressMapSelectionEvents = false;
                }
            });
        }

        /// <summary>
        /// Reacts only when a view reports that it has disconnected: the dataset is found by
        /// view-model reference and unbound through Disconnect, while its tab stays open. Connect
        /// notifications are ignored.
        /// </summary>
        private void ConnectionChanged(object sender, EventArgs evt)
        {
            if (sender is not MelvolinUserControlViewModel melvolinViewModel)
            {
                return;
            }

            if (!melvolinViewModel.IsConnected)
            {
                IArcGisMapMemberWrapper dataset = null;
                foreach (var kvp in _registeredDatasets)
                {
                    var melvolinTabItem = kvp.Value;
                    if (melvolinViewModel == melvolinTabItem.MelvolinView.ViewModel)
                    {
                        dataset = kvp.Key;
                        break;
                    }
                }

                if (null != dataset)
                {
                    Disconnect(dataset);
                }
            }
        }

        /// <summary>
        /// Forwards a tab's new qualification to the map selection for every registered entry whose
        /// view model raised the event.
        /// </summary>
        private void QualifiedRecordsChanged(object sender, EventArgs evt)
        {
            if (sender is not MelvolinUserControlViewModel melvolinViewModel)
            {
                return;
            }

            foreach (var kvp in _registeredDatasets)
            {
                var melvolinTabItem = kvp.Value;
                if (melvolinViewModel == melvolinTabItem.MelvolinView.ViewModel)
                {
                    UpdateSelection(kvp.Key, kvp.Value);
                }
            }
        }

        /// <summary>
        /// Returns the object ids of the qualified records, read from column 0. When every record
        /// is qualified (including zero records in total), it returns an empty list. Column 0 holds
        /// the RowID definition that SaveAdd puts first, either the OID field or the generated UID
        /// column.
        /// </summary>
        private static IList<long> GetObjectIds(MelvolinUserControlViewModel melvolinViewModel)
        {
            var size = melvolinViewModel.QualifiedRecordCount;
            if (size == melvolinViewModel.RecordCount)
            {
                return new List<long>();
            }

            // The array has one row per qualified record and one column per leaf attribute, filled
            // by GetQualifiedRecordsAsArray.
            Array records = new object[size, melvolinViewModel.LeafAttributeCount];
            melvolinViewModel.GetQualifiedRecordsAsArray(ref records);
            var objectIds = new List<long>(size);
            for (var i = 0; i < size; i++)
            {
                var value = records.GetValue(i, 0);
                // Values are parsed from their string form with NumberStyles.Any and the invariant
                // culture, so "1,234" gives 1234; null or non-numeric values are skipped.
                if (null != value && long.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture,
                        out var objectId))
                {
                    objectIds.Add(objectId);
                }
            }

            return objectIds;
        }

        /// <summary>
        /// The format of a table attribute for a field of this type: dates in the culture's date
        /// and time, numbers with its decimal separator, anything else as text.
        /// </summary>
        internal static string GetAttributeFormat(MELVOLIN.Contracts.FieldType fieldType)
        {
            switch (fieldType)
            {
                case MELVOLIN.Contracts.FieldType.Date:
                    return MelvolinUserControlViewModel.GetDateTimeFormat();
                case MELVOLIN.Contracts.FieldType.Integer:
                case MELVOLIN.Contracts.FieldType.SmallInteger:
                case MELVOLIN.Contracts.FieldType.RowID:
                    return "####";
                case MELVOLIN.Contracts.FieldType.Double:
                case MELVOLIN.Contracts.FieldType.Single:
                    // The current culture's decimal separator is built in, so a culture that uses
                    // a comma yields "####,######".
                    return $"####{CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator}######";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Runs on the worker and does the actual load. It builds the field definitions (the RowID
        /// column first), creates the matching view attributes in that order, and builds the field
        /// mapping. It then streams every row into a reusable buffer and flushes it to the view
        /// model in batches. Any exception is shown and logged here rather than rethrown, so Add's
        /// continuation still runs.
        /// </summary>
        private void SaveAdd(IArcGisMapMemberWrapper dataset, MelvolinUserControlViewModel melvolinViewModel,
            TaskScheduler uiThread, ProgressEventArgs evt)
        {
            try
            {
                var objectIdField = dataset.ObjectIdFieldName;
                var fieldDefinitions = new List<MelvolinFieldDefinition>();

                var fieldDescriptions = dataset.FieldDescriptions;
                var fieldCount = fieldDescriptions.Count;
                // Without an object id field there is no stable row key, so a generated "UID"
                // column with field index -1 is added and its values number the rows read from 1
                // on.
                if (string.IsNullOrEmpty(objectIdField))
                {
                    var melvolinFieldDefinition = new MelvolinFieldDefinition(-1, "UID", true);
                    melvolinFieldDefinition.FieldType = MELVOLIN.Contracts.FieldType.RowID;
                    fieldDefinitions.Add(melvolinFieldDefinition);
                }

                for (var i = 0; i < fieldCount; i++)
                {
                    var fieldDescription = fieldDescriptions[i];
                    var name = fieldDescription.Name;
                    var alias = fieldDescription.Alias;
                    var fieldType = fieldDescription.Type;
                    // The index from FindField is stored in the definition and used later as an
                    // index into fieldDescriptions for each row.
                    var fieldIndex = dataset.FindField(name);
                    if (FieldType.OID == fieldType)
                    {
                        var melvolinFieldDefinition = new MelvolinFieldDefinition(fieldIndex, name, false,
                            true);
                        melvolinFieldDefinition.OriginalName = alias;
                        melvolinFieldDefinition.FieldType = MELVOLIN.Contracts.FieldType.RowID;
                        // Inserting at index 0 makes the OID column first; fields NAME, OBJECTID,
                        // AREA become definitions OBJECTID, NAME, AREA.
                        fieldDefinitions.Insert(0, melvolinFieldDefinition);
                    }
                    else
                    {
                        // ReSharper disable once MergeIntoPattern
                        // ReSharper disable once MissingBlockBraces
                        if (
                            FieldType.String == fieldType ||
                            FieldType.Integer == fieldType ||
                            FieldType.Single == fieldType ||
                            FieldType.Double == fieldType ||
                            FieldType.Date == fieldType ||
                            FieldType.SmallInteger == fieldType ||
                            FieldType.GlobalID == fieldType ||
                            FieldType.GUID == fieldType
                           )
                        {
                            var melvolinFieldDefinition = new MelvolinFieldDefinition(fieldIndex, name);
                            melvolinFieldDefinition.OriginalName = alias;
                            // This cast assumes the MELVOLIN.Contracts.FieldType values line up with
                            // the ArcGIS FieldType values for the types accepted by the check
                            // above.
                            melvolinFieldDefinition.FieldType = (MELVOLIN.Contracts.FieldType)fieldType;
                            fieldDefinitions.Add(melvolinFieldDefinition);
                        }
                    }
                }

                IAttribute attributeX = null;
                IAttribute attributeY = null;

                // View attributes are created in definition order, so attribute k receives buffer
                // column k in every batch.
                foreach (var fieldDefinition in fieldDefinitions)
                {
                    if (MELVOLIN.Contracts.FieldType.RowID == fieldDefinition.FieldType)
                    {
                        // The RowID attribute is locked against edit, delete, move, redefine and
                        // rename.
                        if (melvolinViewModel.Attributes.AddAttribute(fieldDefinition.OriginalName, "####") is IAttribute
                            uidAttribute)
                        {
                            uidAttribute.AllowEdit = false;
                            uidAttribute.AllowDelete = false;
                            uidAttribute.AllowMove = false;
                            uidAttribute.AllowRedefine = false;
                            uidAttribute.AllowRename = false;
                        }
                    }
                    else
                    {
                        // Geometry never reaches this point from the loop above, because only
                        // OID and the listed scalar types are added to fieldDefinitions.
                        if (MELVOLIN.Contracts.FieldType.Geometry != fieldDefinition.FieldType)
                        {
                            melvolinViewModel.Attributes.AddAttribute(fieldDefinition.OriginalName,
                                GetAttributeFormat(fieldDefinition.FieldType));
                        }
                    }
                }

                var shapeFields = new List<IAttribute>();
                if (null != attributeX) shapeFields.Add(attributeX);
                if (null != attributeY) shapeFields.Add(attributeY);
                // Built after all attributes exist, so GetAllLeafAttributes returns them in
                // creation order.
                dataset.FieldMapping = GetFieldMapping(fieldDescriptions, melvolinViewModel.GetAllLeafAttributes(),
                    shapeFields);

                var maxCount = evt.Progressable.MaxCount;
                // The buffer height is the row count clamped to 1…100: 37 rows give 37, 0 rows
                // give 1, 250000 rows give 100.
                var internalBufferSize = Math.Min(100, maxCount);
                internalBufferSize = Math.Max(1, internalBufferSize);
                var fieldDefinitionCount = fieldDefinitions.Count;
                // Row-major object buffer of batch rows by definition columns, reused for every
                // full batch.
                var buffer = Array.CreateInstance(typeof(object), internalBufferSize,
                    fieldDefinitionCount);

                using (var rows = dataset.Search())
                {
                    // Each column index is looked up once per field name instead of once per row.
                    var columnIndexCache = new Dictionary<FieldDescription, int>();
                    foreach (var fieldDescription in fieldDescriptions)
                    {
                        var columnIndex = rows.FindField(fieldDescription.Name);
                        columnIndexCache.Add(fieldDescription, columnIndex);
                    }

                    var processed = 0ul;
                    var position = 0L;
                    while (rows.MoveNext())
                    {
                        #region show row count

                        // The check runs after every 100000 rows but not before the first: when
                        // processed reaches 100000, the cancel flag is tested and the message
                        // updated before row 100001 is read.
                        if (0 != processed && 0 == (processed % 100000))
                        {
                            if (evt.Progressable.IsCancelRequested)
                            {
                                // TransferCancelled removes the tab. Rows still in the partly
                                // filled buffer are not sent, and the cursor is disposed by the
                                // using block.
                                TransferCancelled(null, evt);
                                return;
                            }

                            // The message shows "processed / maxCount" unless maxCount is
                            // int.MaxValue, in which case only the plain text is shown.
                            if (int.MaxValue != maxCount)
                            {
                                evt.Progressable.UpdateMessage(
                                    $"{LocalizationResources.ProgressDataMessage} {processed} / {maxCount}");
                            }
                            else
                            {
                                evt.Progressable.UpdateMessage(LocalizationResources.ProgressDataMessage);
                            }
                        }

                        #endregion

                        var row = rows.Current;
                        for (var i = 0; i < fieldDefinitionCount; i++)
                        {
                            var fieldDefinition = fieldDefinitions[i];
                            if (fieldDefinition.CalculatedField)
                            {
                                // A calculated field (the generated UID column) gets a running
                                // number over the whole load: the first row gives 1, the 101st
                                // row (first of the second batch) gives 101.
                                buffer.SetValue((long)processed + 1, position, i);
                                continue;
                            }

                            // FieldIndex comes from dataset.FindField, so it has to match the
                            // field's position in FieldDescriptions.
                            var fieldDescription = fieldDescriptions[fieldDefinition.FieldIndex];
                            object value = null;
                            // ReSharper disable once MergeIntoPattern
                            if (FieldType.OID == fieldDescription.Type)
                            {
                                // The OID value comes from GetObjectId rather than a column; a
                                // geometry field leaves the value null.
                                value = row.GetObjectId();
                            }
                            else if (FieldType.Geometry != fieldDescription.Type)
                            {
                                var columnIndex = columnIndexCache[fieldDescription];
                                value = row.GetValue(columnIndex);
                            }

                            buffer.SetValue(value, position, i);
                        }

                        // position is zero-based within the batch. With a buffer of 100, the row
                        // written at position 99 satisfies (99 + 1) % 100 == 0 and triggers the
                        // flush.
                        if (0 == (position + 1) % internalBufferSize)
                        {
                            try
                            {
                                SendToInfoZoom(melvolinViewModel, ref buffer, null);
                            }
                            catch (Exception ex)
                            {
                                // An append error is shown, the progress is cancelled and the
                                // error logged; the read loop is not left at this point.
                                MessageBox.Show(ex.Message, LocalizationResources.MessageBoxCaption, MessageBoxButton.OK,
                                    MessageBoxImage.Error);

                                evt.Progressable.Cancel();
                                _logger.Error(ex.Message);
                            }

                            // Set to -1 so the increment below makes the next row start at
                            // position 0.
                            position = -1;
                        }

                        position++;
                        processed++;
                    }

                    // After the loop, position counts the rows of the final partial batch; it is 0
                    // when the total is a multiple of the buffer size. For example, 250 rows with
                    // a buffer of 100 flush twice in the loop and leave 50 rows to copy here.
                    if (0 < position)
                    {
                        // Only the filled rows are copied, so stale rows from the previous batch
                        // are never appended. Array.Copy on two-dimensional arrays copies in
                        // row-major order, which means position * fieldDefinitionCount elements
                        // cover exactly the first position rows.
                        Array remainingBuffer = new object[position, fieldDefinitionCount];
                        Array.Copy(buffer, remainingBuffer, position * fieldDefinitionCount);
                        try
                        {
                            SendToInfoZoom(melvolinViewModel, ref remainingBuffer, null);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, LocalizationResources.MessageBoxCaption, MessageBoxButton.OK,
                                MessageBoxImage.Error);

                            evt.Progressable.Cancel();
                            _logger.Error(ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from building definitions, attributes, the mapping or the cursor end the
                // load here; rows already appended stay in the view.
                MessageBox.Show(ex.Message, LocalizationResources.MessageBoxCaption, MessageBoxButton.OK,
                    MessageBoxImage.Error);
                _logger.Error(ex.Message);
            }
        }
    }
}
