namespace MELVOLIN.Pro.Module.Command
{
    using MELVOLIN.Pro.Module.Model;
    using MELVOLIN.Pro.Module.ViewModel;
    using System;
    using System.Windows.Forms;
    using System.Windows.Input;

    /// <summary>
    /// Closes the import dialog with OK. The import result becomes the whole file read as the
    /// preview was read, or null when the preview refused or could not read the file.
    /// </summary>
    internal class ApproveImportFileViewCommand : ICommand
    {
        private readonly ImportFileViewModel _viewModel;

        internal ApproveImportFileViewCommand(ImportFileViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // The result is set before CloseAction runs so the caller sees it; with no close
            // action only the result changes.
            _viewModel.ImportResult = _viewModel.ImportFileCommand.CanExecute(null) && null != _viewModel.ImportResult
                ? new MelvolinFileImporter().ImportFile(_viewModel.FileName, _viewModel.SelectedImportDefinition, 1, ulong.MaxValue)
                : null;
            _viewModel.DialogResult = DialogResult.OK;
            _viewModel.CloseAction?.Invoke();
        }

        public event EventHandler CanExecuteChanged;
    }
}
