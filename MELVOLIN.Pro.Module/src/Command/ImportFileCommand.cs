/*
 * Builds the import preview. It reads up to MaxRecordCount records of the chosen file, starting at
 * StartRecordNumber and using the selected definition, then publishes the result and a DataView of
 * its table on the view model. The approve command re-imports the whole file only when this
 * command can run and ImportResult is not null.
 */
namespace MELVOLIN.Pro.Module.Command
{
    using MELVOLIN.Pro.Module.Model;
    using MELVOLIN.Pro.Module.ViewModel;
    using System;
    using System.Data;
    using System.Data.Common;
    using System.IO;
    using System.Windows.Input;

    internal class ImportFileCommand : ICommand
    {
        private readonly ImportFileViewModel _viewModel;

        internal ImportFileCommand(ImportFileViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        /// <summary>
        /// All four must hold: a file name, an existing file, a selected definition and a
        /// MaxRecordCount above zero, so a count of 0 disables the preview.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (_viewModel.FileName == null)
            {
                return false;
            }

            if (!File.Exists(_viewModel.FileName))
            {
                return false;
            }

            if (_viewModel.SelectedImportDefinition == null)
            {
                return false;
            }

            return 0 < _viewModel.MaxRecordCount;
        }

        public void Execute(object parameter)
        {
            var recordNumber = _viewModel.StartRecordNumber;
            var maxRecordCount = _viewModel.MaxRecordCount;
            var importer = new MelvolinFileImporter();
            var importDefinition = _viewModel.SelectedImportDefinition;
            var result = importer.ImportFile(_viewModel.FileName, importDefinition, recordNumber, maxRecordCount);
            // A file that the importer can't read is refused: it gives no preview.
            if (null == result)
            {
                _viewModel.ImportResult = null;
                _viewModel.TableView = null;
                return;
            }

            if (!importDefinition.IsReadOnly)
            {
                // Copies the columns the importer found back into an editable definition;
                // object.Equals also returns true for the same collection instance, which keeps
                // Clear from emptying the source before it is copied.
                if (!Equals(importDefinition.FieldDefinitions, result.FieldDefinitions))
                {
                    importDefinition.FieldDefinitions.Clear();
                    foreach (var fieldDefinition in result.FieldDefinitions)
                    {
                        importDefinition.FieldDefinitions.Add(fieldDefinition);
                    }
                }
            }

            _viewModel.ImportResult = result;
            _viewModel.TableView = result.Table.AsDataView();
        }

        public event EventHandler CanExecuteChanged
        {
            // Tied to RequerySuggested, so WPF runs CanExecute again, including its File.Exists
            // check, as input changes.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
