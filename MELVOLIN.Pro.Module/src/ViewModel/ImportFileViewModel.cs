/*
 * Holds the settings of a text file import dialog and keeps a preview table in step with them.
 * Changing the file, the start record, the record count, the delimiter, the header flag or the
 * chosen import definition re-runs the import command through OnPropertyChanged, so the preview
 * refreshes as the user edits. The delimiter and header flag are stored on the selected import
 * definition. The latitude and longitude choices are kept as field tags on its field definitions,
 * and a point geometry is set up from them once both are chosen. Approve and cancel commands, a
 * dialog result and a close action are exposed for the dialog.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using MELVOLIN.Contracts;
using MELVOLIN.Pro.Module.Command;
using MELVOLIN.Pro.Module.Model;
using MelvolinSpatialReference = MELVOLIN.Pro.Workflow.MelvolinSpatialReference;
using DialogResult = System.Windows.Forms.DialogResult;

namespace MELVOLIN.Pro.Module.ViewModel
{
    /// <summary>
    /// ViewModel class that provides the file import configuration.
    /// </summary>
    internal class ImportFileViewModel : INotifyPropertyChanged
    {
        private readonly ICommand _importFileCommand;
        private readonly ICommand _approveCommand;
        private readonly ICommand _cancelCommand;
        private string _tableName;
        private DataView _tableView;
        private string _fileName;
        /// <summary>
        /// The record start and count are unsigned, so values below zero cannot be stored.
        /// </summary>
        private ulong _maxRecordCount;
        private ulong _startRecordNumber;
        private DialogResult _dialogResult;
        /// <summary>
        /// Delimiter, ReadHeader and both coordinate properties dereference this field, so they
        /// rely on it being non-null.
        /// </summary>
        private MelvolinImportDefinition _selectedImportDefinition;
        private ObservableCollection<MelvolinImportDefinition> _importDefinitions;
        private Model.MelvolinFileImportResult _importResult;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportFileViewModel" /> class.
        /// </summary>
        internal ImportFileViewModel()
        {
            
            // The commands are created before the two record settings below, because those setters
            // call OnPropertyChanged(true), which reads ImportFileCommand; with the command still
            // null, that call would throw.
            _importFileCommand = new ImportFileCommand(this);
            _approveCommand = new ApproveImportFileViewCommand(this);
            _cancelCommand = new CancelImportFileViewCommand(this);
            // By default the preview starts at record 1 and is limited to 12 records.
            StartRecordNumber = 1;
            MaxRecordCount = 12;
          

            // First() throws when no import definition exists, so at least one must be returned;
            // the first one is preselected.
            _importDefinitions = MelvolinImportDefinitionEnvironment.GetAllImportDefinitions();
            _selectedImportDefinition = _importDefinitions.First();
        }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName
        {
            get => _fileName;
            set
            {
                // Each reloading setter skips equal values, so setting the same text again does
                // not re-run the import.
                if (value != _fileName)
                {
                    _fileName = value;
                    OnPropertyChanged(true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the table.
        /// </summary>
        /// <value>The name of the table.</value>
        public string TableName
        {
            get => _tableName;
            set
            {
                if (value != _tableName)
                {
                    _tableName = value;
                    // Renaming the table only raises a notification; unlike the other text
                    // settings, it does not reload the preview.
                    OnPropertyChanged(false);
                }
            }
        }

        /// <summary>
        /// Gets or sets the delimiter.
        /// </summary>
        /// <value>The delimiter.</value>
        public string Delimiter
        {
            // Delimiter and ReadHeader read and write the selected definition object itself, so an
            // edit also changes that definition inside ImportDefinitions, and a different
            // selection shows different values.
            get => _selectedImportDefinition.Delimiter;
            set
            {
                if (value != _selectedImportDefinition.Delimiter)
                {
                    _selectedImportDefinition.Delimiter = value;
                    OnPropertyChanged(true);
                }
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether [read header].
        /// </summary>
        /// <value><c>true</c> if [read header]; otherwise, <c>false</c>.</value>
        public bool ReadHeader
        {
            get => _selectedImportDefinition.HasHeader;
            set
            {
                if (value != _selectedImportDefinition.HasHeader)
                {
                    _selectedImportDefinition.HasHeader = value;
                    OnPropertyChanged(true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the start record number.
        /// </summary>
        /// <value>The start record number.</value>
        public ulong StartRecordNumber
        {
            get => _startRecordNumber;
            set
            {
                if (value != _startRecordNumber)
                {
                    _startRecordNumber = value;
                    OnPropertyChanged(true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum record count.
        /// </summary>
        /// <value>The maximum record count.</value>
        public ulong MaxRecordCount
        {
            get => _maxRecordCount;
            set
            {
                if (value != _maxRecordCount)
                {
                    _maxRecordCount = value;
                    OnPropertyChanged(true);
                }
            }
        }

        /// <summary>
        /// Gets the selected import definition.
        /// </summary>
        /// <value>The selected import definition.</value>
        public MelvolinImportDefinition SelectedImportDefinition
        {
            get => _selectedImportDefinition;
            set
            {
                if (value != _selectedImportDefinition)
                {
                    // The bound values of Delimiter, ReadHeader and both coordinate fields depend
                    // on the selection, so each is notified before the final call, which notifies
                    // SelectedImportDefinition and reloads the preview.
                    _selectedImportDefinition = value;
                    OnPropertyChanged(propertyName: nameof(Delimiter));
                    OnPropertyChanged(propertyName: nameof(ReadHeader));
                    OnPropertyChanged(propertyName: nameof(SelectedLatitudeDefinition));
                    OnPropertyChanged(propertyName: nameof(SelectedLongitudeDefinition));
                    OnPropertyChanged(true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the latitude definition.
        /// </summary>
        /// <value>The latitude definition.</value>
        public MelvolinFieldDefinition SelectedLatitudeDefinition
        {
            get
            {
                // The first field tagged Latitude wins; when no field has that tag, the result is
                // null.
                foreach (MelvolinFieldDefinition fieldDefinition in SelectedImportDefinition.FieldDefinitions)
                {
                    if (fieldDefinition.FieldTag == FieldTag.Latitude)
                    {
                        return fieldDefinition;
                    }
                }
                return null;
            }
            set
            {
                // Clearing every Latitude tag first leaves at most one latitude field in the list
                // after the set; passing null only clears the tags.
                foreach (MelvolinFieldDefinition fieldDefinition in SelectedImportDefinition.FieldDefinitions)
                {
                    if (fieldDefinition.FieldTag == FieldTag.Latitude)
                    {
                        fieldDefinition.FieldTag = FieldTag.None;
                    }
                }

                if (value != null)
                {
                    // Only Latitude tags are cleared above, so choosing the current longitude
                    // field moves it: its Longitude tag is overwritten, and
                    // SelectedLongitudeDefinition then finds no longitude unless another field
                    // holds that tag.
                    value.FieldTag = FieldTag.Latitude;

                    // The extractor and point geometry are built only once both coordinates are
                    // tagged, by whichever setter runs second; choosing only a latitude leaves
                    // CoordinateExtractor as it was.
                    if (SelectedLongitudeDefinition != null)
                    {
                        // With fields A, B and C, where C is tagged Longitude, picking B here
                        // builds the extractor from (C, B): longitude name first, latitude name
                        // second.
                        SelectedImportDefinition.CoordinateExtractor = new MelvolinCoordinateExtractor(
                            SelectedLongitudeDefinition.FieldName, value.FieldName);

                        // Both coordinate setters give a point geometry in WKID 4326, the WGS 84
                        // latitude and longitude system.
                        var geometryDefinition = new MelvolinGeometryDefinition
                        {
                            GeometryType = GeometryType.Point,
                            SpatialReference = new MelvolinSpatialReference
                            {
                                Wkid = 4326
                            }
                        };
                        SelectedImportDefinition.GeometryDefinition = geometryDefinition;
                    }
                }
                // Choosing a coordinate field only raises a notification; the preview is not
                // reloaded.
                OnPropertyChanged(propertyName: nameof(SelectedLatitudeDefinition));
            }
        }

        /// <summary>
        /// Gets or sets the longitude definition.
        /// </summary>
        /// <value>The longitude definition.</value>
        public MelvolinFieldDefinition SelectedLongitudeDefinition
        {
            get
            {
                foreach (MelvolinFieldDefinition fieldDefinition in SelectedImportDefinition.FieldDefinitions)
                {
                    if (fieldDefinition.FieldTag == FieldTag.Longitude)
                    {
                        return fieldDefinition;
                    }
                }
                return null;
            }
            set
            {
                // Mirrors the latitude setter with the roles swapped; the extractor still takes
                // the longitude name first.
                foreach (MelvolinFieldDefinition fieldDefinition in SelectedImportDefinition.FieldDefinitions)
                {
                    if (fieldDefinition.FieldTag == FieldTag.Longitude)
                    {
                        fieldDefinition.FieldTag = FieldTag.None;
                    }
                }

                if (value != null)
                {
                    value.FieldTag = FieldTag.Longitude;

                    if (SelectedLatitudeDefinition != null)
                    {
                        SelectedImportDefinition.CoordinateExtractor = new MelvolinCoordinateExtractor(value.FieldName,
                            SelectedLatitudeDefinition.FieldName);

                        var geometryDefinition = new MelvolinGeometryDefinition
                        {
                            GeometryType = GeometryType.Point,
                            SpatialReference = new MelvolinSpatialReference
                            {
                                Wkid = 4326
                            }
                        };

                        SelectedImportDefinition.GeometryDefinition = geometryDefinition;
                    }
                }
                OnPropertyChanged(propertyName: nameof(SelectedLongitudeDefinition));
            }
        }

        public ObservableCollection<MelvolinImportDefinition> ImportDefinitions
        {
            get => _importDefinitions;
            set
            {
                if (value != _importDefinitions)
                {
                    _importDefinitions = value;
                    // Replacing the collection only raises a notification; this setter does not
                    // update SelectedImportDefinition.
                    OnPropertyChanged(propertyName: nameof(ImportDefinitions));
                }
            }
        }

        /// <summary>
        /// Gets or sets the dialog result.
        /// </summary>
        /// <value>The dialog result.</value>
        public DialogResult DialogResult
        {
            get => _dialogResult;
            set
            {
                if (value != _dialogResult)
                {
                    _dialogResult = value;
                    OnPropertyChanged(propertyName: nameof(DialogResult));
                }
            }
        }

        /// <summary>
        /// Gets or sets the table view.
        /// </summary>
        /// <value>The table view.</value>
        public DataView TableView
        {
            get => _tableView;
            set
            {
                if (value != _tableView)
                {
                    _tableView = value;
                    OnPropertyChanged(propertyName: nameof(TableView));
                }
            }
        }

        /// <summary>
        /// Gets or sets the import result.
        /// </summary>
        /// <value>The import result.</value>
        public MelvolinFileImportResult ImportResult
        {
            get => _importResult;
            set
            {
                if (value != _importResult)
                {
                    _importResult = value;
                    OnPropertyChanged(propertyName: nameof(ImportResult));
                }
            }
        }


        /// <summary>
        /// Gets the import file command.
        /// </summary>
        /// <value>The import file command.</value>
        public ICommand ImportFileCommand => _importFileCommand;

        /// <summary>
        /// Gets the approve command.
        /// </summary>
        /// <value>The approve command.</value>
        public ICommand ApproveCommand => _approveCommand;

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>The cancel command.</value>
        public ICommand CancelCommand => _cancelCommand;

        /// <summary>
        /// Gets or sets the close action.
        /// </summary>
        /// <value>The close action.</value>
        public Action CloseAction { get; set; }

        /// <summary>
        /// The label properties return localized resource strings, read on each get, for binding in
        /// the view.
        /// </summary>
        public string TitleLabel => Resources.ImportFileView.TitleLabel;

        public string FileLabel => Resources.ImportFileView.FileLabel;

        public string DefinitionLabel => Resources.ImportFileView.DefinitionLabel;

        public string StartRecordLabel => Resources.ImportFileView.StartRecordLabel;

        public string RecordCountLabel => Resources.ImportFileView.RecordCountLabel;

        public string ApproveButtonLabel => Resources.ImportFileView.ApproveButtonLabel;

        public string CancelButtonLabel => Resources.ImportFileView.CancelButtonLabel;

        public string TableNameLabel => Resources.ImportFileView.TableNameLabel;

        public string DelimiterLabel => Resources.ImportFileView.DelimiterLabel;

        public string ReadHeaderLabel => Resources.ImportFileView.ReadHeaderLabel;

        public string XCoordinateLabel => Resources.ImportFileView.XCoordinateLabel;

        public string YCoordinateLabel => Resources.ImportFileView.YCoordinateLabel;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// propertyName is filled through CallerMemberName, so the reloading setters can call
        /// OnPropertyChanged(true) and still report their own property.
        /// </summary>
        protected virtual void OnPropertyChanged(bool reloadTextfile = false,
            [CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // The reload happens only when the import command reports it can execute, and Execute
            // is called right after the notification, on the same thread.
            if (reloadTextfile && ImportFileCommand.CanExecute(null))
            {
                ImportFileCommand.Execute(null);
            }
        }
    }
}
