/*
 * Keeps the shared MelvolinTableModel singleton in step with ArcGIS Pro by subscribing to project,
 * layer, table, table-of-contents, map-selection and edit events, and gates the add-in behind a
 * license check. Removed layers and tables are dropped from the model, and map selections are
 * pushed into it. Each completed edit is wrapped in StartTransaction/EndTransaction while its
 * creates, modifies and deletes are applied and recorded as one composite operation on
 * _operationStack for later save, discard or undo. Licensing runs from Initialize through
 * StateCheck into the State setter, which toggles the "melvolin_module_licensed" condition and the
 * table dock pane. The static _extensionState is shared by the State property and CheckLicensing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ArcGIS.Desktop.Core.Events;
using ArcGIS.Desktop.Editing.Events;
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Framework.Dialogs;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;
using ArcGIS.Desktop.Mapping.Events;
using Wellenia.Desktop.InfoZoom.Licensing;
using Wellenia.Licensing;
using Wellenia.Licensing.CommonsCore;
using NLog;
using MELVOLIN.Pro.Module.Model;
using MELVOLIN.Pro.Module.Resources;
using MELVOLIN.Pro.Module.ViewModel;
using MELVOLIN.WPF.UI.ViewModel;
using MessageBox = ArcGIS.Desktop.Framework.Dialogs.MessageBox;

namespace MELVOLIN.Pro.Module
{
    /// <summary>
    /// The framework loads this module, and Current looks it up by its module id; the
    /// IExtensionConfig members report a fixed product name and the licensing state.
    /// </summary>
    internal class MelvolinModule : ArcGIS.Desktop.Framework.Contracts.Module, IExtensionConfig
    {
        #region private fields

        /// <summary>
        /// Static so that CheckLicensing can set it without an instance; the State getter returns
        /// whichever value was written last by either path.
        /// </summary>
        private static ExtensionState _extensionState;
        /// <summary>
        /// Cache for Current, filled on first access.
        /// </summary>
        private static MelvolinModule _this;
        /// <summary>
        /// Holds one composite operation per applied edit operation; Save, Discard and Undo act on
        /// it.
        /// </summary>
        private readonly MelvolinOperationStack _operationStack;
        private readonly TableViewsViewModel _tableViewsViewModel;
        /// <summary>
        /// Captured in the constructor, so it targets the synchronization context of the thread
        /// that created the module; FromCurrentSynchronizationContext throws if that thread has
        /// none.
        /// </summary>
        private readonly TaskScheduler _uiScheduler;
        /// <summary>
        /// Values stored in _supressState; an int is used so Interlocked.Exchange can set it
        /// atomically.
        /// </summary>
        private const int StateTrue = 1;
        private const int StateFalse = 0;
        // ReSharper disable once ConvertToConstant.Local
        // ReSharper disable once FieldCanBeMadeReadOnly.Local
        private int _supressState;

        private readonly Logger _logger;
        #endregion private fields

        #region c'tor

        public MelvolinModule()
        {
            _uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            try
            {
                // A failed configuration load is caught and ignored, so construction still goes on
                // and the logger below uses whatever NLog configuration is then in effect.
                InitializeLogging();
            }
            catch (Exception)
            {
            }

            _logger = LogManager.GetCurrentClassLogger();
            _logger.Info("MelvolinModule Constructor");

            // Initialize TableManager DLL
            MelvolinUserControlViewModel.InitializeTableManager();
            _tableViewsViewModel = new TableViewsViewModel();
            _operationStack = new MelvolinOperationStack();

            // Tidy up on close down of the project
            // ref https://github.com/Esri/arcgis-pro-sdk-community-samples/blob/25c55ec0f300c2fad4a0363c805bf190df24af2f/Map-Exploration/BookmarksExplorer/BookmarkMapComponent.cs
            ProjectClosingEvent.Subscribe(_ =>
                                          {
                // The closing handler returns this task to the event, and RemoveAll runs on
                // _uiScheduler, i.e. on the thread that constructed the module.
                return Task.Factory.StartNew(() =>
                                             {
                    MelvolinTableModel.GetInstance().RemoveAll();
                }
                , CancellationToken.None, TaskCreationOptions.None, _uiScheduler);
            }, false);

            // new API -> https://github.com/Esri/arcgis-pro-sdk/wiki/ProSnippets-Mapping#to_public void LayersRemovedEventExample(string mapName)
            LayersRemovedEvent.Subscribe(layerEventEventArgs =>
                                         {
                // Any exception is shown in a message box, logged and swallowed, so it does not
                // leave the event handler; the other handlers follow the same pattern.
                try
                {
                    var removedLayers = new List<FeatureLayer>();
                    foreach (var removed in layerEventEventArgs.Layers)
                    {
                        // Only feature layers are collected; other removed layer types, such as
                        // group layers, never reach the model.
                        if (removed is FeatureLayer layer)
                        {
                            removedLayers.Add(layer);
                        }
                    }

                    // Remove is skipped when no feature layer was among the removed layers.
                    if (removedLayers.Any())
                    {
                        MelvolinTableModel.GetInstance().Remove(removedLayers);
                    }
                }
                catch (Exception ex)
                {
                    // for alive debugging
                    MessageBox.Show(ex.Message, LocalizationResources.MessageBoxCaption, MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                    _logger.Error(ex.Message);
                }
            }, false);

            StandaloneTablesRemovedEvent.Subscribe(standAloneTableEventEventArgs =>
                                                   {
                try
                {
                    // Unlike the layer handler there is no type filter: every removed standalone
                    // table is passed to the model.
                    var removedTables = new List<StandaloneTable>(standAloneTableEventEventArgs.Tables);

                    if (removedTables.Any())
                    {
                        MelvolinTableModel.GetInstance().Remove(removedTables);
                    }
                }
                catch (Exception ex)
                {
                    // for alive debugging
                    MessageBox.Show(ex.Message, LocalizationResources.MessageBoxCaption, MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                    _logger.Error(ex.Message);
                }
            }, false);

            // new API -> https://github.com/Esri/arcgis-pro-sdk/wiki/ProSnippets-Mapping#to_public async Task AggregateLayerVisibilityEventsAsync(FeatureLayer layer)
            TOCSelectionChangedEvent.Subscribe(mapViewEventArgs =>
            {
                // Events without a map view are ignored and leave both conditions as they were.
                if (mapViewEventArgs?.MapView == null)
                {
                    return;
                }

                try
                {
                    var tables = mapViewEventArgs.MapView.GetSelectedStandaloneTables();
                    // The condition is active only when exactly one non-null table is selected;
                    // with two tables or none it is deactivated.
                    if (1 == tables.Count && tables[0] != null)
                    {
                        FrameworkApplication.State.Activate(Strings.esri_mapping_singleStandaloneTableSelectedCondition);
                    }
                    else
                    {
                        FrameworkApplication.State.Deactivate(Strings.esri_mapping_singleStandaloneTableSelectedCondition);
                    }

                    // This is evaluated independently of the table check, so one selected layer
                    // plus one selected table activates both conditions.
                    var layers = mapViewEventArgs.MapView.GetSelectedLayers();
                    if (1 == layers.Count && layers[0] != null)
                    {
                        FrameworkApplication.State.Activate(Strings.esri_mapping_singleLayerSelectedCondition);
                    }
                    else
                    {
                        FrameworkApplication.State.Deactivate(Strings.esri_mapping_singleLayerSelectedCondition);
                    }
                }
                catch (Exception ex)
                {
                    // for alive debugging
                    MessageBox.Show(ex.Message, LocalizationResources.MessageBoxCaption, MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                    _logger.Error(ex.Message);
                }
            }, false); // Note: setting this parameter helps to keep state. Otherwise, e-commands do not work upon start

            MapSelectionChangedEvent.Subscribe(mapSelectionEventArgs =>
                                               {
                // While SuppressMapSelectionEvents is true, selection changes are dropped
                // entirely, not queued for later.
                if (SuppressMapSelectionEvents)
                {
                    return;
                }

                try
                {
                    var tableModel = MelvolinTableModel.GetInstance();
                    // Note: ToDictionary() finds layer and FIDs of the selected features
                    var selectedFeatures = mapSelectionEventArgs.Selection.ToDictionary();
                    // set selection on tables, also selecting rows in there with selected members
                    tableModel.UpdateSelection(selectedFeatures);
                }
                catch (Exception ex)
                {
                    // for alive debugging
                    MessageBox.Show(ex.Message, LocalizationResources.MessageBoxCaption, MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                    _logger.Error(ex.Message);
                }
            }, false);

            EditCompletedEvent.Subscribe(async editCompletedEventArgs =>
            {
                // StartTransaction and EndTransaction bracket the whole handling for the edited
                // members; the finally block ends the transaction even after an exception or the
                // default return.
                var tableModel = MelvolinTableModel.GetInstance();
                var affectedTables = editCompletedEventArgs.Members;
                tableModel.StartTransaction(affectedTables);
                try
                {
                    // Save and Discard act only on the operation stack, while Operation and Redo
                    // apply the event's row changes and record them. Undo first lets the newest
                    // recorded operation reverse its cache changes, then applies the event's
                    // changes like an ordinary operation.
                    switch (editCompletedEventArgs.CompletedType)
                    {
                        case EditCompletedType.Save:
                            _operationStack.Save();
                            break;
                        case EditCompletedType.Operation:
                            ExecuteOperations(editCompletedEventArgs);
                            break;
                        case EditCompletedType.Undo:
                            // When nothing has been recorded, GetLast gives null and UndoCache is
                            // skipped.
                            _operationStack.GetLast()?.UndoCache();
                            ExecuteOperations(editCompletedEventArgs);
                            break;
                        case EditCompletedType.Redo:
                            ExecuteOperations(editCompletedEventArgs);
                            break;
                        case EditCompletedType.Discard:
                            _operationStack.Discard();
                            break;
                        default:
                            // Unrecognised completion types do nothing, but the finally block
                            // still ends the transaction.
                            return;
                    }
                }
                catch (Exception ex)
                {
                    // for alive debugging
                    MessageBox.Show(ex.Message, LocalizationResources.MessageBoxCaption, MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                    _logger.Error(ex.Message);
                }
                finally
                {
                    tableModel.EndTransaction(affectedTables);
                }
                // This completes at once, so the whole handler runs synchronously on the raising
                // thread.
                await Task.FromResult(0);
            }, false);
        }
        #endregion c'tor

        /// <summary>
        /// Applies the event's creates, modifies and deletes to the table model's cache, in that
        /// order, and collects them into one MelvolinCompositeDataOperation; create and delete
        /// results are stored with their operations. On the QueuedTask worker the work runs inline.
        /// Otherwise it is queued and Wait blocks the caller until it finishes, so the operation is
        /// on the stack before the event handler's finally ends the transaction.
        /// </summary>
        void ExecuteOperations(EditCompletedEventArgs editCompletedEventArgs)
        {
            var tableModel = MelvolinTableModel.GetInstance();
            // Each dictionary maps an edited map member to the object ids affected by that kind of
            // change.
            var creates = editCompletedEventArgs.Creates.ToDictionary();
            var modifies = editCompletedEventArgs.Modifies.ToDictionary();
            var deletes = editCompletedEventArgs.Deletes.ToDictionary();
            if (QueuedTask.OnWorker)
            {
                var compositeOperation = new MelvolinCompositeDataOperation();
                if (0 < creates.Count)
                {
                    var cacheChanges = tableModel.CreateFeatures(creates);
                    compositeOperation.Add(new MelvolinCreateRecordOperation(creates, cacheChanges));
                }

                if (0 < modifies.Count)
                {
                    tableModel.ModifyFeatures(modifies);
                    compositeOperation.Add(new MelvolinModifyRecordOperation(modifies));
                }

                if (0 < deletes.Count)
                {
                    var cacheChanges = tableModel.DeleteFeatures(deletes);
                    compositeOperation.Add(new MelvolinDeleteRecordOperation(deletes, cacheChanges));
                }

                // The composite is pushed only when IsEmpty reports false; with no creates,
                // modifies or deletes nothing was added to it.
                if (!compositeOperation.IsEmpty)
                {
                    _operationStack.Add(compositeOperation);
                }
            }
            else
            {
                // Same steps as the branch above, run on the worker thread.
                QueuedTask.Run(() =>
                {
                    var compositeOperation = new MelvolinCompositeDataOperation();
                    if (0 < creates.Count)
                    {
                        var cacheChanges = tableModel.CreateFeatures(creates);
                        compositeOperation.Add(new MelvolinCreateRecordOperation(creates, cacheChanges));
                    }

                    if (0 < modifies.Count)
                    {
                        tableModel.ModifyFeatures(modifies);
                        compositeOperation.Add(new MelvolinModifyRecordOperation(modifies));
                    }

                    if (0 < deletes.Count)
                    {
                        var cacheChanges = tableModel.DeleteFeatures(deletes);
                        compositeOperation.Add(new MelvolinDeleteRecordOperation(deletes, cacheChanges));
                    }

                    if (!compositeOperation.IsEmpty)
                    {
                        _operationStack.Add(compositeOperation);
                    }
                }).Wait();
            }
        }

        #region internal properties

        /// <summary>
        /// Resolves the module by its framework id once, caches it in _this and returns the cached
        /// instance afterwards.
        /// </summary>
        public static MelvolinModule Current =>
            _this ??= (MelvolinModule)FrameworkApplication.FindModule("MELVOLIN_Pro_Module_Module");
        internal TableViewsViewModel TableViewsViewModel => _tableViewsViewModel;
        /// <summary>
        /// The getter reads the field directly; the setter writes it with Interlocked.Exchange.
        /// </summary>
        internal bool SuppressMapSelectionEvents
        {
            // supress event occurring when ALL selection is cleared before adding selection
            // -> clear+re-create selection causes filetring layer new
            get => StateTrue == _supressState;
            set
            {
                if (value)
                {
                    System.Threading.Interlocked.Exchange(ref _supressState, StateTrue);
                }
                else
                {
                    System.Threading.Interlocked.Exchange(ref _supressState, StateFalse);
                }
            }
        }

        #endregion internal properties

        #region IExtensionConfig

        /// <summary>
        /// Message and ProductName both return a fixed name; their setters accept and ignore any
        /// value.
        /// </summary>
        public string Message
        {
            get => "Smart Data Analyser";
            set => _ = value;
        }

        public string ProductName
        {
            get => "Smart Data Analyser";
            set => _ = value;
        }

        /// <summary>
        /// Unavailable and Disabled both store the value, deactivate the licensed condition and
        /// disable the dock pane and its view model; Unavailable returns early. Any other value
        /// triggers a fresh license check whose result is stored instead of the value passed in.
        /// For example, setting Enabled with an expired trial shows the expiry warning and stores
        /// Unavailable.
        /// </summary>
        public ExtensionState State
        {
            get => _extensionState;
            set
            {
                if (ExtensionState.Unavailable == value)
                {
                    // Set MELVOLIN to unavailable state
                    _extensionState = value;
                    FrameworkApplication.State.Deactivate("melvolin_module_licensed");
                    // The dock pane is looked up by its id and cast to PlugIn so its Enabled flag
                    // can be switched.
                    var dockpane = (PlugIn) FrameworkApplication.DockPaneManager.Find("MELVOLIN_Pro_Module_ViewModel_TableViewDockpane");
                    dockpane.Enabled = false;
                    // The view model is null-checked, so this step works whether or not an
                    // instance exists.
                    var dockpaneViewModel = TableViewDockpaneViewModel.GetInstance();
                    if (dockpaneViewModel != null)
                    {
                        dockpaneViewModel.IsEnabled = false;
                    }
                    return;
                }

                if (ExtensionState.Disabled == value)
                {
                    // Set MELVOLIN to deactivated state
                    _extensionState = value;
                    FrameworkApplication.State.Deactivate("melvolin_module_licensed");
                    var dockpane = (PlugIn)FrameworkApplication.DockPaneManager.Find("MELVOLIN_Pro_Module_ViewModel_TableViewDockpane");
                    dockpane.Enabled = false;
                    var dockpaneViewModel = TableViewDockpaneViewModel.GetInstance();
                    if (dockpaneViewModel != null)
                    {
                        dockpaneViewModel.IsEnabled = false;
                    }
                }
                else
                {
                    _extensionState = StateCheck(true);
                    FrameworkApplication.State.Activate("melvolin_module_licensed");
                    var dockpaneViewModel = TableViewDockpaneViewModel.GetInstance();
                    if (dockpaneViewModel != null)
                    {
                        dockpaneViewModel.IsEnabled = true;
                    }
                }
            }
        }
        #endregion IExtensionConfig

        /// <summary>
        /// The paste handler is attached before licensing, so it stays attached even when
        /// initialization fails. If the license check throws, the invalid-license-file warning is
        /// shown, the extension is marked Unavailable and false is returned. If base.Initialize
        /// returns false, State is left untouched.
        /// </summary>
        protected override bool Initialize()
        {
            ApplicationCommands.Paste.CanExecuteChanged += CanPasteChanged;

            try
            {
                if (base.Initialize())
                {
                    State = StateCheck(true);
                    return true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(LicenseInfoFormExt.licenseFileInvalid, LocalizationResources.MessageBoxCaption,
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                State = ExtensionState.Unavailable;
                _logger.Error(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Reads the NLog configuration from MELVOLIN.Pro.Module.config, so that file must sit in
        /// the same folder as this assembly.
        /// </summary>
        private static void InitializeLogging()
        {
            var configFilePath = Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location)
                                                       .ToString(), "MELVOLIN.Pro.Module.config");
            Common.Logging.NLogLogger.LoadConfiguration(configFilePath);
        }

        protected override void Uninitialize()
        {
            // Detaches the handler added in Initialize, so the clipboard condition is no longer
            // updated after unload.
            ApplicationCommands.Paste.CanExecuteChanged -= CanPasteChanged;

            base.Uninitialize();
        }

        private static void CanPasteChanged(object sender, EventArgs evt) => SetCanPasteState();

        /// <summary>
        /// Runs whenever paste availability may have changed and sets the condition to match
        /// whether the clipboard currently holds Unicode text.
        /// </summary>
        private static void SetCanPasteState()
        {
            if (Clipboard.ContainsText(TextDataFormat.UnicodeText))
            {
                FrameworkApplication.State.Activate(Strings.ClipboardContainsUnicodeTextCondition);
            }
            else
            {
                FrameworkApplication.State.Deactivate(Strings.ClipboardContainsUnicodeTextCondition);
            }
        }

        protected override bool CanUnload() => true;

        #region internal methods

        /// <summary>
        /// Reads id as an integer and looks only at its lowest bit: even values enable and odd
        /// values disable. Text that does not parse becomes -1, whose lowest bit is set, so it
        /// disables. For example, "4" gives 4 &amp; 1 = 0, so Enabled and true; "7" or "abc" give
        /// Disabled and false. It writes the static state directly, bypassing the State setter, so
        /// the dock pane is not touched.
        /// </summary>
        internal static bool CheckLicensing(string id)
        {
            // ReSharper disable once LocalVariableHidesMember
            if (!(int.TryParse(id, out var _state)))
            {
                _state = -1;
            }

            if ((_state & 1) == 0)
            {
                FrameworkApplication.State.Activate("melvolin_module_licensed");
                _extensionState = ExtensionState.Enabled;
            }
            else
            {
                FrameworkApplication.State.Deactivate("melvolin_module_licensed");
                _extensionState = ExtensionState.Disabled;
            }

            return ((_state & 1) == 0);
        }

        /// <summary>
        /// Re-runs the full license check and applies the outcome through the State setter,
        /// including the condition and dock pane updates.
        /// </summary>
        internal void LicensedActivated()
        {
            State = StateCheck(true);
        }

        /// <summary>
        /// With requestEnable false it returns Disabled without consulting the license. Otherwise
        /// the checks run in order: key validity, trial expiry (only for time-limited licenses),
        /// extension version support, then activation when one is required. The first failure shows
        /// a warning and returns Unavailable, and passing all checks gives Enabled. Exceptions from
        /// the license manager propagate to the caller, and Initialize catches them.
        /// </summary>
        internal static ExtensionState StateCheck(bool requestEnable)
        {
            try
            {
                if (!requestEnable)
                {
                    return ExtensionState.Disabled;
                }

                ILicenseInformation licInfo = LicenseManager.GetLicenseInformation();
                if (licInfo.IsLicenseKeyValid())
                {
                    if (licInfo.IsTimeLimited() && licInfo.HasTrailPeriodExpired())
                    {
                        MessageBox.Show(LicenseInfoFormExt.licenseHasExpired, LocalizationResources.MessageBoxCaption,
                                        MessageBoxButton.OK, MessageBoxImage.Warning);
                        return ExtensionState.Unavailable;
                    }

                    var extVersion = GetExtensionVersion();

                    //if extension not permitted (unpaid maintenance or wrong version)
                    if (!licInfo.IsExtensionVersionSupported(extVersion))
                    {
                        MessageBox.Show(LicenseInfoFormExt.licenseMelvolinNotSupportedVersion,
                                        LocalizationResources.MessageBoxCaption, MessageBoxButton.OK,
                                        MessageBoxImage.Warning);
                        return ExtensionState.Unavailable;
                    }

                    if (licInfo.IsActivationNeeded())
                    {
                        var licActivator = LicenseManager.GetLicenseActivator();
                        if (!licActivator.IsLicenseActivated())
                        {
                            MessageBox.Show(LicenseInfoFormExt.licenseActivationPending,
                                            LocalizationResources.MessageBoxCaption, MessageBoxButton.OK,
                                            MessageBoxImage.Warning);
                            return ExtensionState.Unavailable;
                        }
                        //License is Activated: do nothing
                    }

                    return ExtensionState.Enabled;
                }

                //licence key invalid
                return ExtensionState.Unavailable;
            }
            catch (Exception)
            {
                throw;
            }
        }

        internal static ExtensionVersion GetExtensionVersion()
        {
            try
            {
                return LicenseLevelUtils.FromAssemblyVersion(Assembly
                                                             .GetExecutingAssembly().GetName().Version
                                                             .ToString(3));
            }
            catch (Exception)
            {
                return (ExtensionVersion)(-1);
            }
        }
        #endregion Internal methods
    }
}
