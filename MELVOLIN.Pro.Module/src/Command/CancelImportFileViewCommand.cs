/*
 * Closes the import dialog with Cancel. DialogResult is set on the shared view model first, so it
 * is already in place when CloseAction, if one is set, closes the dialog.
 */
namespace MELVOLIN.Pro.Module.Command
{
    using MELVOLIN.Pro.Module.ViewModel;
    using System;
    using System.Windows.Forms;
    using System.Windows.Input;

    internal class CancelImportFileViewCommand : ICommand
    {
        private readonly ImportFileViewModel _viewModel;

        internal CancelImportFileViewCommand(ImportFileViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _viewModel.DialogResult = DialogResult.Cancel;
            _viewModel.CloseAction?.Invoke();
        }

        public event EventHandler CanExecuteChanged;
    }
}
